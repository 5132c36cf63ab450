/*
 * At each year change, a spirit statue checks whether the player's strength meets the requirement
 * and the area is discovered. The first time both hold, it clears itself, spawns the area boss on
 * this node, adds a discovered kill-boss quest, and queues itself as an action. DoAction then runs
 * the statue special event during the turn-starting state, or simply reports completion when the
 * player stands here.
 */
using UnityEngine;

public class SpiritStatue : ClearableNode
{
    #region Methods

    protected override void Awake()
    {
        base.Awake();
        // The subscription to the game-wide event is paired with removal in OnDestroy so a
        // destroyed statue is not called.
        GameManager.Instance.YearChanged += OnYearChanged;
    }

    protected override void OnDestroy()
    {
        GameManager.Instance.YearChanged -= OnYearChanged;
        base.OnDestroy();
    }

    public override void DoAction()
    {
        if (GameManager.Instance.State == GameManager.GameState.TurnStarting)
        {
            // A one-shot subscription that OnDiscoveryComplete removes before it reports
            // completion.
            GameManager.Instance.SpecialEventManager.ActionComplete += OnDiscoveryComplete;
            GameManager.Instance.SpecialEventManager.DoEvent(SpecialEventManager.SpecialEventType.SpiritStatue, gameObject);
        }
        else if (Characters.Contains(_player))
        {
            ReportActionComplete();
        }
    }

    void OnDiscoveryComplete(IActionable obj)
    {
        GameManager.Instance.SpecialEventManager.ActionComplete -= OnDiscoveryComplete;
        ReportActionComplete();
    }

    private void OnYearChanged(int currentYear)
    {
        // Checking Cleared first makes the boss spawn happen only once per statue.
        if (!Cleared && _player.Strength >= RequiredStrength && HostWorldArea.IsDiscovered)
        {
            Cleared = true;
            HostWorldArea.SpawnBoss();
            HostWorldArea.Boss.HostNode = this;
            HostWorldArea.Boss.gameObject.transform.position = gameObject.transform.position;
            HostWorldArea.Boss.gameObject.SetActive(true);

            var bossQuest = QuestFactory.CreateKillBoss(HostWorldArea.Boss, HostWorldArea.Difficulty, 1000);
            bossQuest.Discovered = true;
            GameManager.Instance.QuestManager.AddQuest(bossQuest, HostWorldArea, true);

            GameManager.Instance.AddAction(this, 0);
        }
    }

    public override string GetName()
    {
        return GetTypeName();
    }

    #endregion
}
