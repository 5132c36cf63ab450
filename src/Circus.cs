/*
 * Circus node whose description shows the number of bonus card flips, 4 by default.
 */
using I2.Loc;
using UnityEngine;

public class Circus : Node
{
    public int BonusCardFlips = 4;

    protected override string[] GetDescriptionArgs()
    {
        return new string[] { BonusCardFlips.ToString() };
    }
}
