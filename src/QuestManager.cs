using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Keeps every quest of the game in one ordered list. A quest's place in the list is its index in
/// saves, written as a byte; byte.MaxValue stands for no quest.
/// </summary>
public class QuestManager
{
    private List<Quest> _quests = new List<Quest>();

    /// <summary>
    /// Completions over the whole game; a quest completed again counts again.
    /// </summary>
    public int TotalCompleted { get; private set; }

    /// <summary>
    /// Adding a quest that is already listed only updates its area and discovery.
    /// </summary>
    public void AddQuest(Quest quest, WorldArea worldArea, bool discovered)
    {
        if (!_quests.Contains(quest))
        {
            _quests.Add(quest);
        }
        if (worldArea != null)
        {
            quest.WorldArea = worldArea;
            if (!worldArea.Quests.Contains(quest))
            {
                worldArea.Quests.Add(quest);
            }
        }
        if (discovered)
        {
            quest.Discovered = true;
        }
    }

    public byte GetQuestIndex(Quest quest)
    {
        int index = quest != null ? _quests.IndexOf(quest) : -1;
        return index >= 0 ? (byte)index : byte.MaxValue;
    }

    public Quest GetQuestAt(int index)
    {
        Quest quest = null;
        if (index >= 0 && index < _quests.Count)
        {
            quest = _quests[index];
        }
        return quest;
    }

    /// <summary>
    /// Called by a quest when it becomes complete: the player gets its current fame reward.
    /// </summary>
    public void OnQuestCompleted(Quest quest)
    {
        TotalCompleted++;
        if (quest.CurrentFameReward != 0)
        {
            GameManager.Instance.HudCalloutHost.GiveToPlayer(LootFactory.Create(StatBonusType.Fame, quest.CurrentFameReward));
        }
    }

    /// <summary>
    /// Each quest is written as its type, which names its asset, the index of its area (-1 for
    /// none), then its own data.
    /// </summary>
    public void SaveObjects(BinaryWriter writer)
    {
        writer.Write(TotalCompleted);
        writer.Write(_quests.Count);
        for (int i = 0; i < _quests.Count; i++)
        {
            writer.Write((byte)_quests[i].Type);
            writer.Write((sbyte)GameManager.Instance.World.GetWorldAreaIndex(_quests[i].WorldArea));
            _quests[i].Save(writer);
        }
    }

    public void LoadObjects(BinaryReader reader)
    {
        SaveLoadManager.Log("QuestManager.LoadObjects");

        _quests.Clear();
        TotalCompleted = reader.ReadInt32();
        WorldArea[] worldAreas = GameManager.Instance.World.WorldAreas;
        for (int count = reader.ReadInt32(), i = 0; i < count; i++)
        {
            Quest quest = QuestFactory.Create((QuestType)reader.ReadByte());
            int areaIndex = reader.ReadSByte();
            if (areaIndex >= 0)
            {
                quest.WorldArea = worldAreas[areaIndex];
            }
            quest.Load(reader);
            _quests.Add(quest);
        }
    }

    /// <summary>
    /// Runs after the world's connections are loaded, so the quests find their nodes and bosses.
    /// </summary>
    public void LoadConnections()
    {
        for (int i = 0; i < _quests.Count; i++)
        {
            _quests[i].Link();
        }
    }
}
