/*
 * Cathedral node whose description shows the mating fame bonus, 2500 by default.
 */
using I2.Loc;
using UnityEngine;

public class Cathedral : Node
{
    public int MatingFameBonus = 2500;

    protected override string[] GetDescriptionArgs()
    {
        return new string[] { MatingFameBonus.ToString() };
    }
}
