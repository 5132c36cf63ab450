using UnityEngine;

/// <summary>
/// Makes quests from the assets under Resources/Quests (one per QuestType, its kind and base fame
/// reward set there) and registers them with the QuestManager, so every quest has a save index.
/// </summary>
public static class QuestFactory
{
    /// <summary>
    /// A fresh copy of the type's asset, not yet registered; the loader uses it directly.
    /// </summary>
    public static Quest Create(QuestType type)
    {
        Quest template = Resources.Load<Quest>("Quests/" + type);
        if (template == null)
        {
            Debug.LogWarning("Quest not found at path: Quests/" + type);
            return null;
        }
        Quest quest = Object.Instantiate(template);
        quest.CurrentFameReward = quest.FameReward;
        return quest;
    }

    private static T Register<T>(QuestType type, WorldArea worldArea) where T : Quest
    {
        T quest = Create(type) as T;
        quest.WorldArea = worldArea;
        GameManager.Instance.QuestManager.AddQuest(quest, null, false);
        return quest;
    }

    public static Quest CreateKillBoss(Character boss, int difficulty, int fameReward)
    {
        KillQuest quest = Register<KillQuest>(QuestType.KillBoss, boss.HostWorldArea);
        quest.Initialize(boss, difficulty, fameReward);
        return quest;
    }

    public static Quest CreateDeliverLetter()
    {
        return Register<DeliveryQuest>(QuestType.DeliverLetter, null);
    }

    public static Quest CreateGetAncientTreasure()
    {
        return Register<DeliveryQuest>(QuestType.AncientTreasure, null);
    }

    public static Quest CreateConnectStations()
    {
        return Register<Quest>(QuestType.ConnectStations, null);
    }

    public static ChecklistQuest CreateVisitAllWorlds()
    {
        return Register<ChecklistQuest>(QuestType.VisitAllWorlds, null);
    }

    public static KillAllBossesQuest CreateKillAllBosses()
    {
        return Register<KillAllBossesQuest>(QuestType.KillAllBosses, null);
    }

    public static Quest CreateDoomClock()
    {
        return Register<Quest>(QuestType.DoomClock, null);
    }

    public static ClearQuest CreateClearLairs(WorldArea worldArea)
    {
        return CreateClearQuest(QuestType.ClearLairs, worldArea);
    }

    public static ClearQuest CreateClearForests(WorldArea worldArea)
    {
        return CreateClearQuest(QuestType.ClearForests, worldArea);
    }

    /// <summary>
    /// The nodes to clear are already placed when these quests are made, so the quest links to
    /// them at once.
    /// </summary>
    private static ClearQuest CreateClearQuest(QuestType type, WorldArea worldArea)
    {
        ClearQuest quest = Register<ClearQuest>(type, worldArea);
        quest.Initialize(worldArea.Difficulty);
        return quest;
    }
}
