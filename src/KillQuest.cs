using UnityEngine;

/// <summary>
/// Kill an area's boss. The kill also checks the area off the world's KillAllBossesQuest.
/// </summary>
public class KillQuest : Quest
{
    private Character _target;

    public void Initialize(Character target, int difficulty, int fameReward)
    {
        // The reward grows with the area's difficulty.
        _fameReward = fameReward * Mathf.Max(difficulty, 1);
        CurrentFameReward = _fameReward;
        SetTarget(target);
    }

    /// <summary>
    /// After a load the target is the boss of the quest's area, as long as the quest is open.
    /// </summary>
    public override void Link()
    {
        if (!Complete && WorldArea != null && WorldArea.Boss != null)
        {
            SetTarget(WorldArea.Boss);
        }
    }

    void SetTarget(Character target)
    {
        if (_target != null)
        {
            _target.Died -= OnTargetDied;
        }
        _target = target;
        if (_target != null)
        {
            _target.Died += OnTargetDied;
        }
    }

    void OnTargetDied(Character target)
    {
        SetTarget(null);
        Complete = true;

        World world = GameManager.Instance.World as World;
        if (world != null && world.KillAllBossesQuest != null)
        {
            world.KillAllBossesQuest.OnItemChecked(WorldArea);
        }
    }
}
