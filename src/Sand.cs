/*
 * Sand can be dug only while the player carries a pickaxe. Digging plays the attack, waits 0.3 s,
 * marks the node cleared, hands over the loot through the HUD callout, and reports completion only
 * after the callout finishes. Each new generation reopens the node with fresh random loot.
 */
using System.Collections;
using UnityEngine;

public class Sand : ClearableNode
{
    #region Methods

    public override bool HasAction()
    {
        return base.HasAction() && _player.HasEquipment(EquipmentType.Pickaxe);
    }

    public override void DoAction()
    {
        StartCoroutine(DoDig());
    }

    IEnumerator DoDig()
    {
        GameManager.Instance.Player.PlayAttack();
        yield return new WaitForSeconds(0.3f);
        SoundEffectsController.Play(SoundType.Digging, 1f, 1f);

        _clearedHandler.Cleared = true;
        var calloutHost = GameManager.Instance.HudCalloutHost;
        yield return calloutHost.GiveToPlayer(Loot);

        ReportActionComplete();
    }

    public override void OnNewGenerationStarted()
    {
        _clearedHandler.Cleared = false;
        Loot = LootFactory.RandomLoot(2);
    }

    public override string GetName()
    {
        return GetTypeName();
    }

    #endregion
}
