/// <summary>
/// Enumerations for character visuals: CharacterRigPart names the rig's parts, including alternate
/// eye and mouth expressions, and CharacterType names character kinds, with All as the zero value.
/// </summary>
public enum CharacterRigPart
{
    Shadow,
    Item_Back,
    Arm_Back,
    Elbow_Back,
    Hair_Back,
    Leg_Back,
    Waist,
    Torso,
    Leg_Front,
    Armor,
    Head,
    Face_Markings,
    Facial_Hair,
    Eyes_Neutral,
    Eyes_Closed,
    Eyes_Right,
    Eyes_Left,
    Eyes_Angry,
    Mouth_Neutral,
    Mouth_Angry,
    Mouth_Happy,
    Nose,
    Hair,
    Ear,
    Headwear,
    Arm_Front,
    Item_Front,
    Elbow_Front
}
public enum CharacterType
{
    //Only append to the end
    All,
    Troll,
    Raider,
    Ghost_Pirate,
    Lava_Golem,
    Spirit,
    Shadow,
    Robot,
    SpiritMate,
    Thunderstorm
}
