/*
 * A clearable rock that takes its sprites from the world area's skin and is cleared when the
 * player's strength meets RequiredStrength or they hold Sword7; the action reports completion
 * whether or not it clears.
 */
using UnityEngine;
using I2.Loc;
using System.IO;

public class Rock : ClearableNode
{
    public override void Initialize()
    {
        _clearedHandler.InitialSprites = HostWorldArea.Skin.Rock;
        _clearedHandler.ClearedSprites = HostWorldArea.Skin.RockCleared;
        base.Initialize();
    }

    public override void DoAction()
    {
        if (_player.Strength >= RequiredStrength || _player.HasEquipment(EquipmentType.Sword7))
        {
            _clearedHandler.Cleared = true;
        }
        ReportActionComplete();
    }

    public override void LoadObjects(BinaryReader reader)
    {
        // Sprites are assigned before the base load, as in Initialize.
        _clearedHandler.InitialSprites = HostWorldArea.Skin.Rock;
        _clearedHandler.ClearedSprites = HostWorldArea.Skin.RockCleared;
        base.LoadObjects(reader);
    }
}
