/// <summary>
/// Shared game enumerations for directions, equipment, event and node kinds, quests, sounds, stat
/// bonuses, targets, town cultures and similar categories. None of them sets explicit member
/// values, so each member's number is its position counted from zero. Several begin with None or
/// Empty, so their zero default means no value.
/// </summary>
public enum Direction
{
    /// <summary>
    /// None is 0, so an unset Direction is None; West to South take 1 to 4.
    /// </summary>
    None,
    West,
    North,
    East,
    South
}
/// <summary>
/// None is 0 as the unset default; members number upward in declaration order, so Sword10 follows
/// Sword9 rather than sorting after Sword1.
/// </summary>
public enum EquipmentType
{
    None,
    Baby,
    Battleaxe1,
    Battleaxe2,
    Blueprint,
    Bomb1,
    Bomb2,
    Bomb3,
    Bone1,
    Bone2,
    Book1,
    Book2,
    Book3,
    Club1,
    Club2,
    Club3,
    Conch,
    Gift1,
    Gift2,
    Gift3,
    Gift4,
    Hammer1,
    Hammer2,
    Hammer3,
    Holysword,
    Idol,
    Key,
    Kukri,
    Letter,
    Map1,
    Map2,
    Pickaxe,
    Raft1,
    Raft2,
    Rapier,
    Sai,
    Scepter,
    Scythe,
    Shield1,
    Shield2,
    Shield3,
    Shield4,
    Shield5,
    Strlootbag,
    Sward,
    Sword1,
    Sword2,
    Sword3,
    Sword4,
    Sword5,
    Sword6,
    Sword7,
    Sword8,
    Sword9,
    Sword10,
    Sword11,
    Sword12,
    Ticket,
    TwistedBlade,
    WaveSword,


    /// <summary>
    /// Numbering continues across the blank gap: Builder1 takes the number after WaveSword, so
    /// inserting anywhere above shifts every later value.
    /// </summary>
    Builder1,
    Builder2,
    Charmer1,
    Charmer2,
    Chief,
    Chosen,
    Defender1,
    Defender2,
    Engineer1,
    Engineer2,
    Farmer1,
    FireWalker,
    Flyer,
    Gladiator,
    Golden,
    Greedy,
    Guide,
    Haggler,
    Hunter,
    LifeBlood,
    Locksmith,
    Professor,
    Raider1,
    Raider2,
    RichBlood,
    Seer,
    Slayer1,
    Slayer2,
    Stealthy,
    StrongBlood,
    Swimmer,
    Thief1,
    Thief2,
    Thief3,
    Vampire,
    Warrior1,
    Warrior2
}
public enum EventType
{
    Forest,
    Town,
    Combat,
    Shop
}
/// <summary>
/// Male is 0 and so the default for an unset Gender.
/// </summary>
public enum Gender
{
    Male,
    Female
}
public enum IconType
{
    None,
    MessageBasic,
    Heart,
    FlipCard,
    CheckMark,
    Male,
    Female
}
/// <summary>
/// Stages run from Child (0) to Ancient (5), so comparing values orders stages by position.
/// </summary>
public enum LifeStage
{
    Child,
    Adult,
    Midlife,
    Elderly,
    Sage,
    Ancient
}
public enum LootCategory
{
    Item,
    Gift,
    General,
    Combat
}
public enum LootPackType
{
    None,   //Will trigger default system
    Gravestone,
    Book1,
    Book2,
    Book3,
    Book4,
    Book5,
    Book6,
    Book7
}
public enum NameType
{
    HEROFIRST,
    HEROLAST,
    BOSSMONSTER,
    FINALBOSS,
    HEROFIRSTFEMALE
}
/// <summary>
/// Empty is 0, the default for an unset NodeType; Airship1 and Caravan come after Wonder, out of
/// alphabetical order.
/// </summary>
public enum NodeType
{
    Empty,
    Academy,
    Bank,
    Barracks,
    Blacksmith,
    Bog,
    Border,
    BorderPath,
    BuildLocation,
    Cathedral,
    Circus,
    District,
    Dock,
    DoomTower,
    Factory,
    Farm,
    FlowerPatch,
    Forest,
    FountainOfYouth,
    Ghost,
    GiantGrave,
    GoldMine,
    Graveyard,
    Guild,
    HiddenCave,
    Lair,
    Lava,
    Lighthouse,
    LockedChest,
    LockedTomb,
    Map,
    Monument,
    Museum,
    Oasis,
    Observatory,
    OfferingPot,
    Oracle,
    Orphanage,
    Pigeon,
    Prison,
    Road,
    Rock,
    Ruin,
    Sand,
    School,
    Shop,
    SpiritStatue,
    Station,
    Stronghold,
    SwordInStone,
    Tavern,
    Temple,
    Town,
    TraderShop,
    VolcanicRock,
    Volcano,
    Water,
    WitchCauldron,
    Wonder,
    Airship1,
    Caravan
}
/// <summary>
/// Backed by a byte, so each value takes one byte; None is 0, the default for an empty slot.
/// </summary>
public enum QuestType : byte
{
    None,                   //Slot is empty
    AncientTreasure,        //Giant Guest Quest
    BuildCathedral,
    BuildMonument,
    BuildWonder,
    ClearForests,           //Fae Quest
    ClearLairs,             //Monster Hordes
    ClearSand,              //Mummy Quest
    ConnectStations,
    DeliverLetter,
    DiscoverWorld,          //Teleport Quests
    DoomClock,
    FindOasis,              //Mummy Quest
    HiddenCave,             //Ghost Quest
    KillAllBosses,          //Monster Hordes
    KillBoss,               //Monster Hordes
    SwordInStone,           //Ghost Quest
    VisitAllWorlds
}
/// <summary>
/// Numbered differently from Direction: Left is 0 while Direction.West is 1, so casting a number
/// between the two does not keep the names matched.
/// </summary>
public enum SlideDirection
{
    Left,
    Up,
    Right,
    Down
}
public enum SoundType
{
    ButtonClick,
    OpenWindow,
    FameBig,
    DefensePing,
    Build,
    DestroyBuilding,
    Digging,
    Dmg1,
    Dmg2,
    Dmg3,
    FootSteps,
    FootSteps2,
    Strength,
    Money1,
    Money2,
    Fame1,
    Fame2,
    Fame3,
    CardFlip1,
    CardFlip2,
    PickupItem,
    DropItem,
    PickupIdol,
    Boss1Roar,
    Boss2Roar,
    Boss3Roar,
    Boss4Roar,
    Boss5Roar,
    Boss6Roar,
    Boss5Hit,
    Book,
    DoorOpen,
    Gravestone1,
    Gravestone2,
    Gravestone3,
    Milestone,
    Roll1,
    Roll2,
    Swipe,
    Repairing,
    Volcano,
    WitchesBrew,
    StationWhistle,
    EnterHouse,
    Pigeon,
    Thunderclap,
    Haunt,
    AirshipWhistle,
    KingdomHorns
}
/// <summary>
/// StatBonusType and TargetType share their first six names in the same order, so None through
/// Money have equal numbers 0 to 5 in both; Armor here is 6, while 6 in TargetType is Trait.
/// </summary>
public enum StatBonusType
{
    None,
    Fame,
    Lifespan,
    Strength,
    Damage,
    Money,
    Armor
}
public enum TargetType
{
    None,           //Hide this target
    Fame,           //Show this stat as a target count
    Lifespan,       //Show this stat as a target count
    Strength,       //Show this stat as a target count
    Damage,         //Show as base and jackpot stats
    Money,          //Show this stat as a target count, with icon
    Trait,          //Set trait as a target
    Item            //Set item as a target
}
public enum TownCulture
{
    Family,
    Combat,
    Exploration,
    Money,
    Fame,
    Wisdom
}
