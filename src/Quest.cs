using System.IO;
using UnityEngine;

/// <summary>
/// A goal with a fame reward. Quest assets live under Resources/Quests, one per QuestType, and
/// QuestFactory makes the copies the game uses.
/// </summary>
public class Quest : ScriptableObject
{
    [SerializeField]
    private QuestType _type;

    [SerializeField]
    protected int _fameReward;

    private bool _complete;

    public QuestType Type
    {
        get { return _type; }
    }

    public int FameReward
    {
        get { return _fameReward; }
    }

    public int CurrentFameReward { get; set; }

    public bool Discovered { get; set; }

    public bool NewInfo { get; set; }

    public int Index { get; set; }

    /// <summary>
    /// The area the quest belongs to; null for the world quests.
    /// </summary>
    public WorldArea WorldArea { get; set; }

    /// <summary>
    /// Completing pays CurrentFameReward to the player; setting it back to false lets the quest
    /// be completed and paid again.
    /// </summary>
    public bool Complete
    {
        get { return _complete; }
        set
        {
            if (_complete != value)
            {
                _complete = value;
                NewInfo = true;
                if (_complete)
                {
                    GameManager.Instance.QuestManager.OnQuestCompleted(this);
                }
            }
        }
    }

    /// <summary>
    /// Hooks the quest up to what completes it, once its area holds its nodes and characters
    /// (after generation, and after a load).
    /// </summary>
    public virtual void Link()
    {
    }

    public virtual void Save(BinaryWriter writer)
    {
        writer.Write(_complete);
        writer.Write(Discovered);
        writer.Write(NewInfo);
        writer.Write(_fameReward);
        writer.Write(CurrentFameReward);
        writer.Write(Index);
    }

    /// <summary>
    /// Writes the fields directly, so a loaded complete quest pays nothing.
    /// </summary>
    public virtual void Load(BinaryReader reader)
    {
        _complete = reader.ReadBoolean();
        Discovered = reader.ReadBoolean();
        NewInfo = reader.ReadBoolean();
        _fameReward = reader.ReadInt32();
        CurrentFameReward = reader.ReadInt32();
        Index = reader.ReadInt32();
    }
}
