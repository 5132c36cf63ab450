/*
 * A component that, while subscribed to year changes, puts a fresh copy of its Loot on its node
 * every SpawnDelay years, replacing the copy it placed before if that is still there. It keeps one
 * reference to the current loot host, cleared when that host is destroyed, and raises LootProduced
 * after each placement. Save stores only the next spawn year; SaveConnections stores the host's
 * index among the node's loot hosts so LoadConnections can link it again.
 */
using UnityEngine;
using System;

public class LootProducer : MonoBehaviour
{
    [SerializeField]
    private int _spawnDelay = 0;
    /// <summary>
    /// Setting the delay restarts the countdown from the current year.
    /// </summary>
    public int SpawnDelay
    {
        get { return _spawnDelay; }
        set
        {
            _spawnDelay = value;
            _nextSpawnYear = GameManager.Instance.CurrentYear + _spawnDelay;
        }
    }

    private Node _node;
    public event Action<LootHost> LootProduced;
    private int _nextSpawnYear;

    public Loot Loot;

    private LootHost _lootHost;

    protected virtual void Awake()
    {
        StartProduction();
        OnYearChanged(GameManager.Instance.CurrentYear);

        _node = GetComponent<Node>();

        if (Loot == null)
        {
            Loot = LootFactory.Create(StatBonusType.None, 0);
        }
    }

    public void StartProduction()
    {
        GameManager.Instance.YearChanged += OnYearChanged;
        _nextSpawnYear = GameManager.Instance.CurrentYear + SpawnDelay;
    }

    public void StopProduction()
    {
        GameManager.Instance.YearChanged -= OnYearChanged;
    }

    void OnDestroy()
    {
        GameManager.Instance.YearChanged -= OnYearChanged;

        if (_lootHost != null)
        {
            _lootHost.Destroyed -= OnLootDestroyed;
        }
    }

    void OnYearChanged(int currentYear)
    {
        // A delay of 0 turns spawning off; if no host was produced, the year is not advanced, so
        // the spawn is tried again at the next year change.
        if(SpawnDelay > 0 && currentYear >= _nextSpawnYear)
        {
            SpawnLoot();

			if(_lootHost != null)
			{
				_nextSpawnYear = currentYear + SpawnDelay;
			}
        }
    }

    public void SpawnLoot()
    {
        if(_lootHost != null)
        {
            // The previous copy is taken off the node first, so a node holds at most one host from
            // this producer.
            _node.RemoveLoot(_lootHost);
            _lootHost.Destroyed -= OnLootDestroyed;
            _lootHost = null;
        }

        if (Loot != null)
        {
            // Each spawn uses its own copy of Loot; a StatBonus value is copied onto the new
            // object explicitly.
            var tempLoot = Instantiate(Loot);

            StatBonus thisLootAsBonus = Loot as StatBonus;
            StatBonus tempLootAsBonus = tempLoot as StatBonus;

            if (thisLootAsBonus != null)
            {
                tempLootAsBonus.Value = thisLootAsBonus.Value;
            }

            _lootHost = LootFactory.CreateHost(tempLoot);
        }

        if(_lootHost != null)
        {
            _lootHost.Destroyed += OnLootDestroyed;
            _lootHost.Scaler.Pulse();
            _node.AddLoot(_lootHost);

			if(LootProduced != null)
			{
				LootProduced(_lootHost);
			}
        }
    }

    void OnLootDestroyed()
    {
        // Forgetting the host keeps SpawnLoot from removing a host that is already gone.
        _lootHost.Destroyed -= OnLootDestroyed;
        _lootHost = null;
    }

    public virtual void Save(System.IO.BinaryWriter writer)
    {
        writer.Write((short)_nextSpawnYear);
    }

    public virtual void Load(System.IO.BinaryReader reader)
    {
        _nextSpawnYear = reader.ReadInt16();
    }

    public virtual void SaveConnections(System.IO.BinaryWriter writer)
    {
        writer.Write(_lootHost != null);
        if(_lootHost != null)
        {
            writer.Write((byte)_node.LootHosts.IndexOf(_lootHost));
        }
    }

    public virtual void LoadConnections(System.IO.BinaryReader reader)
    {
        bool hasLootHost = reader.ReadBoolean();
        if (hasLootHost)
        {
            int lootHostIndex = reader.ReadByte();
            if(lootHostIndex >= 0 && lootHostIndex < _node.LootHosts.Count)
            {
                _lootHost = _node.LootHosts[lootHostIndex];
                _lootHost.Destroyed += OnLootDestroyed;
            }
        }
    }
}
