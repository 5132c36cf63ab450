/*
 * A node whose description shows its idol quest multiplier, 2 by default.
 */
using UnityEngine;
using I2.Loc;

public class Museum : Node
{
	public int IdolQuestMultiplier = 2;

	protected override string[] GetDescriptionArgs()
	{
		return new string[] {IdolQuestMultiplier.ToString()};
	}
}
