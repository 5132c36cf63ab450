/*
 * Keeps one quest item (Idol-type equipment by default) on this ruin and puts it back whenever it
 * leaves for a node that is not the delivery type. Awake caches the cleared handler and the child
 * loot host, and remembers the host's local position. Initialize creates the quest and then places
 * the item. Picking up the host marks the node cleared, and TakeIdolBack unmarks it. Host-change
 * events from the item drive OnIdolOwnerChanged, which either forgets the item on delivery or
 * recalls it. The save methods record where the item sits: a node position plus a host index, or a
 * player equipment slot.
 */
using System;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

public class Ruin : Node
{
    #region Fields

    protected LootHost _idolHost;
    /// <summary>
    /// Captured in Awake so that a reused or replacement host is put back at the same spot by
    /// TakeIdolBack.
    /// </summary>
    protected Vector2 _idolHostPosition;
    protected NodeClearedHandler _clearedHandler;
    /// <summary>
    /// The item type created for the quest, and the node type that counts as delivery. Reaching
    /// that type releases the item instead of recalling it.
    /// </summary>
    protected EquipmentType _deliveryItemType = EquipmentType.Idol;
    protected NodeType _deliveryTargetNodeType = NodeType.Town;

    #endregion

    #region Properties

    public Equipment Idol { get; protected set; }

    #endregion

    #region Methods

    protected override void Awake()
    {
        base.Awake();

        _clearedHandler = GetComponent<NodeClearedHandler>();
        _idolHost = GetComponentInChildren<LootHost>();
        _idolHostPosition = _idolHost.transform.localPosition;
        _idolHost.Destroyed += OnIdolPickedUp;
    }

    public virtual void CreateQuest()
    {
        Quest = QuestFactory.CreateGetAncientTreasure();
    }

    public override void Initialize()
    {
        base.Initialize();

        // Must run before TakeIdolBack, because a newly created item takes its Quest from this
        // node.
        CreateQuest();
        _clearedHandler.Initialize();
        TakeIdolBack();
    }

    public override void OnNewGenerationStarted()
    {
        TakeIdolBack();
    }

    protected virtual void TakeIdolBack()
    {
        // A new item is made only when none is held, as happens after delivery sets Idol to null.
        // It is linked to the quest cast as DeliveryQuest, which gives null if the quest is
        // another type.
        if (Idol == null)
        {
            Idol = LootFactory.Create(_deliveryItemType);
            Idol.Quest = Quest as DeliveryQuest;
            Idol.HostNodeChanged += OnIdolOwnerChanged;
        }

        // The item is somewhere else, so it is detached from its node and placed in the cached
        // host, or in a new host returned by AddLoot.
        if (Idol.HostNode != this)
        {
            // Remove idol from other player or node
            if (Idol.HostNode != null)
            {
                Idol.HostNode.RemoveLoot(Idol);
            }

            if (_idolHost != null)
            {
                _idolHost.Loot = Idol;
                AddLoot(_idolHost);
            }
            else
            {
                _idolHost = AddLoot(Idol);
                _idolHost.Destroyed += OnIdolPickedUp;
            }
        }
        else
        {
            // The item is already on this node. If a different host here holds it, that host is
            // adopted so that later resets act on the host really carrying the item.
            for (int i = 0; i < LootHosts.Count; i++)
            {
                if (LootHosts[i] != _idolHost && LootHosts[i].Loot == Idol)
                {
                    _idolHost = LootHosts[i];
                    _idolHost.Destroyed += OnIdolPickedUp;
                    break;
                }
            }

            if (_idolHost != null)
            {
                _idolHost.Loot = Idol;
                AddLoot(_idolHost);
            }
            else
            {
                _idolHost = AddLoot(Idol);
                _idolHost.Destroyed += OnIdolPickedUp;
            }
        }

        // Every path ends here: the node reopens, the host returns to its remembered spot and
        // draws one sorting layer above the node.
        _clearedHandler.Cleared = false;
        _idolHost.transform.localPosition = _idolHostPosition;
        _idolHost.Renderer.sortingOrder = Renderer.sortingOrder + 1;
    }

    public virtual void OnIdolOwnerChanged(Loot idol)
    {
        // A null host node, which the save code treats as the player carrying the item, triggers
        // nothing, so the item stays with the player.
        if (idol.HostNode != null)
        {
            if (idol.HostNode.type == _deliveryTargetNodeType)
            {
                // Forgetting the delivered item lets the next TakeIdolBack create a fresh one.
                Idol = null;
            }
            else
            {
                TakeIdolBack();
            }
        }
    }

    protected void OnIdolPickedUp()
    {
        _clearedHandler.Cleared = true;
    }

    public override string GetName()
    {
        return GetTypeName();
    }

    public override void SaveConnections(BinaryWriter writer)
    {
        base.SaveConnections(writer);
        // Format: bool item exists; then bool on a node; then x and y floats plus a byte host
        // index, or else a byte player equipment slot.
        writer.Write(Idol != null);

        if (Idol != null)
        {
            writer.Write(Idol.HostNode != null);

            if (Idol.HostNode != null)
            {
                writer.Write(Idol.HostNode.transform.position.x);
                writer.Write(Idol.HostNode.transform.position.y);
                // The host index is written only if a host on that node holds this exact item.
                for (int i = 0; i < Idol.HostNode.LootHosts.Count; i++)
                {
                    if (ReferenceEquals(Idol.HostNode.LootHosts[i].Loot, Idol))
                    {
                        writer.Write((byte)i);
                        break;
                    }
                }
            }
            else
            {
                var player = GameManager.Instance.Player;
                for (int i = 0; i < player.Equipment.Length; i++)
                {
                    if (ReferenceEquals(player.Equipment[i], Idol))
                    {
                        writer.Write((byte)i);
                        break;
                    }
                }
            }
        }
    }

    public override void LoadConnections(BinaryReader reader)
    {
        // The prefab's own child host is destroyed before the base load. Destroy is deferred to
        // the end of the frame, so the cached _idolHost still passes the null check below.
        LootHost idolHost = GetComponentInChildren<LootHost>();
        if (idolHost != null)
            Destroy(idolHost.gameObject);

        base.LoadConnections(reader);

        bool idolExists = reader.ReadBoolean();
        if (_idolHost != null)
        {
            _idolHost.Destroyed -= OnIdolPickedUp;
            RemoveLoot(_idolHost);
            // Clearing the cache lets OnIdolOwnerChanged, through TakeIdolBack, adopt whichever
            // host on this node now holds the loaded item.
            _idolHost = null;
        }

        if (idolExists)
        {
            bool idolInNode = reader.ReadBoolean();
            if (idolInNode)
            {
                var nodePosition = new Vector2(reader.ReadSingle(), reader.ReadSingle());
                // The node is found again by its saved world position.
                var node = GameManager.Instance.World.GetNode(nodePosition);
                var lootHost = node.LootHosts[reader.ReadByte()];
                Idol = lootHost.Loot as Equipment;
            }
            else
            {
                var player = GameManager.Instance.Player;
                Idol = player.Equipment[reader.ReadByte()];
            }

            Idol.HostNodeChanged += OnIdolOwnerChanged;
            // Called directly so the loaded item is recalled here, left on a delivery-type node,
            // or left with the player, just as a live host change would do.
            OnIdolOwnerChanged(Idol);
        }
    }
    #endregion
}
