using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using I2.Loc;

/// <summary>
/// One cell of a WorldArea. Holds the characters standing on it and the loot lying on it.
/// </summary>
public class Node : MonoBehaviour, IActionable
{
    public NodeType type;
    public string NameKey;

    private bool _enterable = true;
    private string _description;

    public event Action<IActionable> ActionComplete;
    public event Action<Node> Initialized;
    public event Action<Node> Destroyed;

    public WorldArea HostWorldArea { get; set; }
    public SpriteRenderer Renderer { get; private set; }
    public Scaler Scaler { get; private set; }
    public List<Character> Characters { get; private set; }
    public List<LootHost> LootHosts { get; private set; }
    public Quest Quest { get; set; }

    public Coords WorldAreaCoords
    {
        get { return HostWorldArea.PositionToCoords(transform.position); }
    }

    /// <summary>
    /// Whoever moves the player onto a node calls PlayerEnters only while this is set.
    /// </summary>
    public bool Enterable
    {
        get { return _enterable; }
        set { _enterable = value; }
    }

    /// <summary>
    /// Whether the node counts as a town improvement: enables or disables its TownImprovement
    /// component, where it has one.
    /// </summary>
    public bool TownImprovement
    {
        set
        {
            TownImprovement improvement = GetComponent<TownImprovement>();
            if (improvement != null)
            {
                improvement.enabled = value;
            }
        }
    }

    public int SortingOrder
    {
        get { return Renderer != null ? Renderer.sortingOrder : 0; }
        set
        {
            if (Renderer != null)
            {
                Renderer.sortingOrder = value;
            }
        }
    }

    /// <summary>
    /// A set value is kept as it is; otherwise the text under "NameKey Description" is formatted
    /// with GetDescriptionArgs.
    /// </summary>
    protected virtual string Description
    {
        get
        {
            if (_description != null)
            {
                return _description;
            }
            string template = ScriptLocalization.Get(NameKey + " Description");
            try
            {
                return string.Format(template, GetDescriptionArgs());
            }
            catch (FormatException e)
            {
                Debug.LogWarning(e.Message + "\nNode description format failed. Type == " + type + ", Key == " + NameKey);
                return template;
            }
        }
        set
        {
            _description = value;
        }
    }

    protected virtual void Awake()
    {
        Renderer = GetComponent<SpriteRenderer>();
        Scaler = GetComponent<Scaler>();
        Characters = new List<Character>();
        LootHosts = new List<LootHost>();
    }

    protected virtual void Start()
    {
    }

    protected virtual void OnDestroy()
    {
        if (Destroyed != null)
        {
            Destroyed(this);
        }
    }

    /// <summary>
    /// Called by WorldArea.PlaceNode once HostWorldArea is set, but not when a save is loaded.
    /// </summary>
    public virtual void Initialize()
    {
        if (Initialized != null)
        {
            Initialized(this);
        }
    }

    public string GetDescription()
    {
        return Description;
    }

    protected virtual string[] GetDescriptionArgs()
    {
        return new string[0];
    }

    public virtual string GetTypeName()
    {
        return ScriptLocalization.Get(NameKey);
    }

    public virtual string GetName()
    {
        return GetTypeName();
    }

    #region Actions

    public virtual bool HasAction()
    {
        return false;
    }

    /// <summary>
    /// A node with no action of its own completes at once.
    /// </summary>
    public virtual void DoAction()
    {
        ReportActionComplete();
    }

    protected void ReportActionComplete()
    {
        if (ActionComplete != null)
        {
            ActionComplete(this);
        }
    }

    public virtual void PlayerEnters()
    {
    }

    public virtual void OnDiscovered()
    {
    }

    public virtual void OnNewGenerationStarted()
    {
    }

    /// <summary>
    /// Only node types that block movement turn characters away.
    /// </summary>
    public virtual bool CharacterCanMoveTo(Character character)
    {
        return !NodeFactory.BlocksMovement(type);
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }

    /// <summary>
    /// Plays a prefab from Resources on this node. An auto-destroyed effect is removed after
    /// duration seconds.
    /// </summary>
    public void PlayEffect(string prefabPath, bool autoDestroy, float duration)
    {
        GameObject prefab = Resources.Load<GameObject>(prefabPath);
        if (prefab == null)
        {
            Debug.LogWarning("Effect not found at path: " + prefabPath);
            return;
        }

        GameObject effect = Instantiate(prefab);
        effect.transform.SetParent(transform);
        effect.transform.position = transform.position;
        Renderer effectRenderer = effect.GetComponentInChildren<Renderer>();
        if (effectRenderer != null)
        {
            effectRenderer.sortingOrder = SortingOrder + 2;
        }

        if (autoDestroy)
        {
            Destroy(effect, duration);
        }
    }

    #endregion

    #region Contents

    /// <summary>
    /// Takes over the characters and loot of the node this one replaces in its cell.
    /// </summary>
    public void AddContents(Node contents)
    {
        List<Character> characters = new List<Character>(contents.Characters);
        for (int i = 0; i < characters.Count; i++)
        {
            AddCharacter(characters[i], true, false);
        }

        List<LootHost> lootHosts = new List<LootHost>(contents.LootHosts);
        contents.LootHosts.Clear();
        for (int i = 0; i < lootHosts.Count; i++)
        {
            if (lootHosts[i] != null)
            {
                AddLoot(lootHosts[i]);
            }
        }
    }

    /// <summary>
    /// Moves the character here from its previous node. With addToWorldArea the character is also
    /// registered with this node's area and leaves the area it came from.
    /// </summary>
    public void AddCharacter(Character character, bool moveCharacter = true, bool addToWorldArea = true)
    {
        Node previousNode = character.HostNode;
        WorldArea previousArea = null;
        if (previousNode != null)
        {
            previousArea = previousNode.HostWorldArea;
            if (previousNode != this)
            {
                previousNode.RemoveCharacter(character);
            }
        }

        if (!Characters.Contains(character))
        {
            Characters.Add(character);
        }
        character.HostNode = this;

        if (moveCharacter)
        {
            character.transform.position = transform.position;
        }

        if (addToWorldArea && HostWorldArea != null)
        {
            if (previousArea != null && previousArea != HostWorldArea)
            {
                previousArea.RemoveCharacter(character);
            }
            HostWorldArea.AddCharacter(character);
        }
    }

    public void RemoveCharacter(Character character)
    {
        Characters.Remove(character);
    }

    /// <summary>
    /// Puts the host on this node and makes this node the host node of its loot. A destroyed host,
    /// such as one picked up, leaves the list by itself.
    /// </summary>
    public void AddLoot(LootHost lootHost)
    {
        if (!LootHosts.Contains(lootHost))
        {
            LootHosts.Add(lootHost);
            lootHost.Destroyed += () => LootHosts.Remove(lootHost);
        }

        lootHost.transform.SetParent(transform);
        lootHost.transform.position = transform.position;
        lootHost.Renderer.sortingOrder = SortingOrder + 1;

        if (lootHost.Loot != null)
        {
            lootHost.Loot.HostNode = this;
        }
    }

    public LootHost AddLoot(Loot loot)
    {
        // No host is made for null loot or a None bonus.
        LootHost lootHost = LootFactory.CreateHost(loot);
        if (lootHost != null)
        {
            AddLoot(lootHost);
        }
        return lootHost;
    }

    /// <summary>
    /// Takes the host off this node and destroys it; its loot no longer has a host node.
    /// </summary>
    public void RemoveLoot(LootHost lootHost)
    {
        if (LootHosts.Remove(lootHost) && lootHost != null)
        {
            if (lootHost.Loot != null && lootHost.Loot.HostNode == this)
            {
                lootHost.Loot.HostNode = null;
            }
            Destroy(lootHost.gameObject);
        }
    }

    public void RemoveLoot(Loot loot)
    {
        for (int i = 0; i < LootHosts.Count; i++)
        {
            if (LootHosts[i] != null && ReferenceEquals(LootHosts[i].Loot, loot))
            {
                RemoveLoot(LootHosts[i]);
                break;
            }
        }
    }

    #endregion

    #region Save / Load

    /// <summary>
    /// Saves the cleared state, the loot producer's timer, the lifespan of an improvement and the
    /// loot lying here. Subclasses add their own data after this.
    /// </summary>
    public virtual void SaveObjects(BinaryWriter writer)
    {
        NodeClearedHandler clearedHandler = GetComponent<NodeClearedHandler>();
        if (clearedHandler != null)
        {
            clearedHandler.Save(writer);
        }

        LootProducer producer = GetComponent<LootProducer>();
        if (producer != null)
        {
            producer.Save(writer);
        }

        LifespanTracker life = GetComponent<LifespanTracker>();
        if (life != null)
        {
            writer.Write((short)life.BirthYear);
            writer.Write((short)life.Lifespan);
        }

        // Loot count is a byte, so at most 255 hosts are kept.
        LootHosts.RemoveAll(host => host == null);
        writer.Write((byte)LootHosts.Count);
        for (int i = 0; i < LootHosts.Count; i++)
        {
            LootFactory.Save(LootHosts[i].Loot, writer);
        }
    }

    public virtual void LoadObjects(BinaryReader reader)
    {
        NodeClearedHandler clearedHandler = GetComponent<NodeClearedHandler>();
        if (clearedHandler != null)
        {
            clearedHandler.Load(reader);
        }

        LootProducer producer = GetComponent<LootProducer>();
        if (producer != null)
        {
            producer.Load(reader);
        }

        LifespanTracker life = GetComponent<LifespanTracker>();
        if (life != null)
        {
            life.BirthYear = reader.ReadInt16();
            life.Lifespan = reader.ReadInt16();
        }

        // Hosts come back in their saved order, so saved host indices stay valid.
        int lootCount = reader.ReadByte();
        for (int i = 0; i < lootCount; i++)
        {
            AddLoot(LootFactory.Load(reader));
        }
    }

    /// <summary>
    /// Saves the producer's host and the quest, found again by index on load.
    /// </summary>
    public virtual void SaveConnections(BinaryWriter writer)
    {
        LootProducer producer = GetComponent<LootProducer>();
        if (producer != null)
        {
            producer.SaveConnections(writer);
        }

        writer.Write(Quest != null);
        if (Quest != null)
        {
            writer.Write(GameManager.Instance.QuestManager.GetQuestIndex(Quest));
        }
    }

    public virtual void LoadConnections(BinaryReader reader)
    {
        LootProducer producer = GetComponent<LootProducer>();
        if (producer != null)
        {
            producer.LoadConnections(reader);
        }

        bool hasQuest = reader.ReadBoolean();
        if (hasQuest)
        {
            Quest = GameManager.Instance.QuestManager.GetQuestAt(reader.ReadByte());
        }
    }

    #endregion
}
