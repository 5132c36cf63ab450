/*
 * A sword-in-stone node the player can use only with strength of 70 or more. Using it grants its
 * loot through the HUD callout, clears the node and starts a two-generation countdown. Each new
 * generation decrements the counter, and at zero or below it rerolls combat loot and restarts the
 * count.
 */
using System.Collections;
using UnityEngine;

public class SwordInStone : ClearableNode
{
    #region Fields
    private int _generationsToRefresh;
    #endregion

    #region Methods

    public override bool HasAction()
    {
        bool hasAction = false;

        if (base.HasAction())
        {
            Player player = GameManager.Instance.Player;
            if (player.Strength >= 70)
            {
                hasAction = true;
            }
        }

        return hasAction;
    }

    public override void DoAction()
    {
        StartCoroutine(DoGiveLoot());
    }

    protected virtual IEnumerator DoGiveLoot()
    {
        GameManager.Instance.Player.PlayVictory();
        yield return new WaitForSeconds(0.3f);
        SoundEffectsController.Play(SoundType.PickupItem, 1f, 1f);

        _clearedHandler.Cleared = true;
        _generationsToRefresh = 2;
        Scaler.Pulse();
        var calloutHost = GameManager.Instance.HudCalloutHost;
        yield return calloutHost.GiveToPlayer(Loot);

        ReportActionComplete();
    }

    public override void OnNewGenerationStarted()
    {
        // Example: after a pickup the counter is 2, becomes 1 next generation, then 0 and rerolls.
        // Starting at 0, the first generation rerolls at once, since 0 - 1 is -1.
        _generationsToRefresh--;
        if (_generationsToRefresh <= 0)
        {
            _generationsToRefresh = 2;
            // The integer Random.Range excludes its maximum, so the value passed is 1 or 2.
            Loot = LootFactory.RandomItem(LootCategory.Combat, UnityEngine.Random.Range(1, 3));
        }
    }

    public override string GetName()
    {
        return GetTypeName();
    }

    #endregion
}
