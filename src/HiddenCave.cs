/*
 * A node that stays invisible until, at a year change, the player's fame is at least 10000 while
 * the cave is uncleared and its world area is discovered; it then shows itself and queues itself
 * as an action. Acting on it in the TurnStarting state plays the CaveOfLegend special event, while
 * acting with the player standing on it grants its money loot and clears it. The hidden flag
 * exists only as the renderer's enabled state and is saved after the base node data.
 */
using UnityEngine;
using System.Collections;
using I2.Loc;

public class HiddenCave : ClearableNode {

    /// <summary>
    /// Hidden is true exactly when the renderer is disabled, so there is no separate field to keep
    /// in step.
    /// </summary>
    public bool Hidden
    {
        get { return !Renderer.enabled; }
        set { Renderer.enabled = !value; }
    }

    protected override void Awake()
    {
        base.Awake();
        GameManager.Instance.YearChanged += OnYearChanged;
    }

    protected override void OnDestroy()
    {
        GameManager.Instance.YearChanged -= OnYearChanged;
        base.OnDestroy();
    }

    public override void Initialize()
    {
        base.Initialize();
        Hidden = true;
    }

    public override bool HasAction()
    {
        return base.HasAction() && !Hidden;
    }

    public override void DoAction()
    {
        if(GameManager.Instance.State == GameManager.GameState.TurnStarting)
        {
            GameManager.Instance.SpecialEventManager.ActionComplete += OnDiscoveryComplete;
            GameManager.Instance.SpecialEventManager.DoEvent(SpecialEventManager.SpecialEventType.CaveOfLegend, gameObject);
        }
        else if(Characters.Contains(_player))
        {
            StartCoroutine(DoLootReceive());
        }
    }

    /// <summary>
    /// Unsubscribes first so that later ActionComplete events from the special event manager do not
    /// call back into this cave.
    /// </summary>
    void OnDiscoveryComplete(IActionable action)
    {
        GameManager.Instance.SpecialEventManager.ActionComplete -= OnDiscoveryComplete;
        ReportActionComplete();
    }

    IEnumerator DoLootReceive()
    {
        _player.PlayVictory();
        Cleared = true;

        yield return GameManager.Instance.HudCalloutHost.GiveToPlayer(Loot);

        ReportActionComplete();
    }

    public override void OnNewGenerationStarted()
    {
        Loot = LootFactory.Create(StatBonusType.Money, 10000);
    }

    void OnYearChanged(int currentYear)
    {
        if(Hidden && !Cleared && _player.Fame >= 10000 && HostWorldArea.IsDiscovered)
        {
            Hidden = false;
            GameManager.Instance.AddAction(this);
        }
    }

    public override string GetName()
    {
        return GetTypeName();
    }

    public override void SaveObjects(System.IO.BinaryWriter writer)
    {
        base.SaveObjects(writer);

        writer.Write(Hidden);
    }

    public override void LoadObjects(System.IO.BinaryReader reader)
    {
        base.LoadObjects(reader);

        Hidden = reader.ReadBoolean();
    }
}
