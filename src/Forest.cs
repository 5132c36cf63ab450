/*
 * Clearable forest that gives its loot when the player acts on it and regrows with new random loot
 * each generation. The cleared and uncleared sprites come from the host area's skin. They are
 * assigned before both Initialize and loading, so the handler already has them when the base code
 * runs. IsHaunted is saved after the base data.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using I2.Loc;

public class Forest : ClearableNode
{
    public bool IsHaunted
    {
        get;
        set;
    }

    public override void Initialize()
    {
        _clearedHandler.InitialSprites = HostWorldArea.Skin.Forest;
        _clearedHandler.ClearedSprites = HostWorldArea.Skin.ForestCleared;
        base.Initialize();
    }

    public override void DoAction()
    {
        StartCoroutine(DoLootReceive());
    }

    IEnumerator DoLootReceive()
    {
        // Marked cleared before any loot is given.
        Cleared = true;
        StatBonus bonus = Loot as StatBonus;
        // A null loot, or a stat bonus of type None, gives nothing, but completion is still
        // reported.
        if (Loot == null || (bonus != null && bonus.Type == StatBonusType.None))
        {
            // Do Nothing
        }
        else
        {
            // Give Loot
            _player.PlayVictory();
            // Waits until the HUD has finished handing the loot to the player.
            yield return GameManager.Instance.HudCalloutHost.GiveToPlayer(Loot, null);
        }
        ReportActionComplete();
    }

    public override void OnNewGenerationStarted()
    {
        // Resets on every generation regardless of RequiredStrength, and rolls new level-1 random
        // loot.
        Cleared = false;
        Loot = LootFactory.RandomLoot(1, false, false);
    }

    public override void SaveObjects(BinaryWriter writer)
    {
        base.SaveObjects(writer);
        writer.Write(IsHaunted);
    }

    public override void LoadObjects(BinaryReader reader)
    {
        _clearedHandler.InitialSprites = HostWorldArea.Skin.Forest;
        _clearedHandler.ClearedSprites = HostWorldArea.Skin.ForestCleared;
        base.LoadObjects(reader);
        IsHaunted = reader.ReadBoolean();
    }
}
