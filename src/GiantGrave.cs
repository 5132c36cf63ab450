/*
 * Grave that is cleared only when the player's strength meets RequiredStrength; the action
 * completes either way. Each new generation rolls level-2 random loot after the base reset.
 */
using UnityEngine;
using I2.Loc;

public class GiantGrave : ClearableNode
{
    public override void DoAction()
    {
        if (_player.Strength >= RequiredStrength)
        {
            _clearedHandler.Cleared = true;
        }
        ReportActionComplete();
	}

    public override void OnNewGenerationStarted()
    {
        base.OnNewGenerationStarted();
        Loot = LootFactory.RandomLoot(2, false, false);
    }
}
