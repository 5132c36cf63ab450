/*
 * A clearable node that can be opened only while the player carries a key item; opening plays an
 * attack, marks it cleared, uses up the first key found and hands over the loot before the action
 * reports completion.
 */
using UnityEngine;
using System.Collections;

public class LockedChest : ClearableNode
{
    public override bool HasAction()
    {
        bool hasKey = false;
        if (base.HasAction())
        {
            var player = GameManager.Instance.Player;
            for (var i = 0; i < player.Equipment.Length; i++)
            {
                if (player.Equipment[i] != null && player.Equipment[i].isKey)
                {
                    hasKey = true;
                    break;
                }
            }
        }
        return hasKey;
    }

    public override void DoAction()
    {
        StartCoroutine(DoClear());
    }

    /// <summary>
    /// Completion is reported only after DoGiveLoot, including any subclass override, has finished.
    /// </summary>
    protected IEnumerator DoClear()
    {
        yield return DoGiveLoot();
        ReportActionComplete();
    }

    protected virtual IEnumerator DoGiveLoot()
    {
        GameManager.Instance.Player.PlayAttack();
        yield return new WaitForSeconds(0.3f);

        SoundEffectsController.Play(SoundType.DoorOpen, 1.0f, 1.0f);

        _clearedHandler.Cleared = true;
        Scaler.Pulse();

        for (int i = 0; i < _player.Equipment.Length; i++)
        {
            if (_player.Equipment[i] != null && _player.Equipment[i].isKey)
            {
                // A trait key is left in place, but the loop stops at the first key either way.
                if(!_player.Equipment[i].IsTrait)
                {
                    _player.RemoveEquipment(i);
                }
                break;
            }
        }

        var calloutHost = GameManager.Instance.HudCalloutHost;

        yield return calloutHost.GiveToPlayer(Loot);
    }

    public override void OnNewGenerationStarted()
    {
        // Loot is rolled anew from the General category at each new generation.
        Loot = LootFactory.RandomItem(LootCategory.General,2);
    }

    public override string GetName()
    {
        return GetTypeName();
    }
}
