using UnityEngine;

/// <summary>
/// A signed change of one stat: negative values take away.
/// </summary>
public class StatBonus : Loot
{
    public StatBonusType Type;
    public int Value;

    /// <summary>
    /// The amount comes first, e.g. "500 Money".
    /// </summary>
    public override string GetName()
    {
        return Value.ToString() + " " + base.GetName();
    }
}
