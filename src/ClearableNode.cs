/*
 * Base for nodes that block movement until cleared and hold a Loot. The Cleared state lives in a
 * NodeClearedHandler component found in Awake. The Player and EventView are cached there for
 * subclasses. Loot is saved and loaded through LootFactory after the base data.
 */
using UnityEngine;
using System.IO;

public abstract class ClearableNode : Node
{
    protected Player _player;
    protected EventView _eventView;
    protected NodeClearedHandler _clearedHandler;
    public bool Cleared
    {
        get
        {
            return _clearedHandler.Cleared;
        }
        set
        {
            _clearedHandler.Cleared = value;
        }
    }
    public Loot Loot { get; set; }
    public int RequiredStrength;

    protected override void Awake()
    {
        base.Awake();
        _clearedHandler = GetComponent<NodeClearedHandler>();
        GameManager gameManager = GameManager.Instance;
        _player = gameManager.Player;
        _eventView = gameManager.EventView;
    }

    public override void Initialize()
    {
        // The handler is initialized before base.Initialize.
        _clearedHandler.Initialize();
        base.Initialize();
    }

    public override bool CharacterCanMoveTo(Character character)
    {
        // Any character may enter once the node is cleared or when RequiredStrength is 0.
        // Otherwise only the player may, if strong enough or able to walk on rocks. For example,
        // with RequiredStrength 5, a player with Strength 3 and no WalkOnRocks is refused.
        return _clearedHandler.Cleared 
            || RequiredStrength == 0 
            || (character is Player && (character.Strength >= RequiredStrength || character.Abilities.WalkOnRocks));
    }

    public override bool HasAction()
    {
        return !Cleared;
    }

    public override void OnNewGenerationStarted()
    {
        base.OnNewGenerationStarted();
        // Only nodes with no strength requirement are reset each generation. Nodes with a
        // requirement stay cleared.
        if (RequiredStrength == 0)
        {
            // Reset so it can be cleared again
            Cleared = false;
        }
    }

    public override void SaveObjects(BinaryWriter writer)
    {
        base.SaveObjects(writer);
        LootFactory.Save(Loot, writer);
    }

    public override void LoadObjects(BinaryReader reader)
    {
        base.LoadObjects(reader);
        Loot = LootFactory.Load(reader);
    }
}
