using UnityEngine;

/// <summary>
/// What a town is, by its tier or its special combination of improvements: the traits of its
/// heroes, its tribute and its sprites.
/// </summary>
public class TownType : ScriptableObject
{
    public Equipment[] Traits;
    public Loot[] Tributes;
    public int StatBonusValue;
    public int SpawnDelay;
    public string NameKey;
    public Sprite WoldSprite;
    public Sprite EventSprite;

    public string GetName()
    {
        return I2.Loc.ScriptLocalization.Get(NameKey);
    }
}
