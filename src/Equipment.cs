using UnityEngine;

/// <summary>
/// Items and traits. Category and Material place an item in the random tables of LootFactory;
/// the combat ranges are rolled in combat, and the ability values are summed into the Abilities
/// of whoever carries it.
/// </summary>
public class Equipment : Loot
{
    public EquipmentType Type;
    public bool IsTrait;
    public bool isKey;

    // Random tables: only Rollable equipment is picked by RandomItem and RandomTrait.
    public LootCategory Category;
    public int Material;
    public bool Rollable;

    // Combat
    public int MinStrength;
    public int MaxStrength;
    public float StrengthBonusPercent;
    public int MinDamage;
    public int MaxDamage;
    public float DamageBonusPercent;
    public int MinArmor;
    public int MaxArmor;
    public bool ActivatesOnTownOnly;

    // The area strength buff adds to both strength bounds inside any marked area.
    public int AreaStrengthBuff;
    public bool ActivatesInDesert;
    public bool ActivatesInForest;
    public bool ActivatesInMeadow;
    public bool ActivatesInIsland;
    public bool ActivatesInSwamp;
    public bool ActivatesInVolcano;

    // Abilities
    public float StealPercent;
    public int LifeStealValue;
    public float ShopDiscount;
    public bool WalkOnRocks;
    public float CombatRunFameDiscount;
    public float CombatWinFameBonus;
    public float CombatKillFameBonus;

    public DeliveryQuest Quest { get; set; }

    /// <summary>
    /// The node that produced it, e.g. the station of a ticket.
    /// </summary>
    public Node Source { get; set; }
}
