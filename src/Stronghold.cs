/*
 * A stronghold whose stat-bonus producer yields a base value plus a bonus for each neighbouring
 * town whose type is named "Fort". The base is read from the producer in Awake. Neighbouring towns
 * are gathered on the first refresh and watched for type changes, and each change recomputes the
 * value. The handlers are removed in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;

public class Stronghold : Node
{
    #region Fields

    StatBonusProducer _producer;

    List<Town> _neighborTowns;
    int _baseProductionValue;

    // Power gained from each adjacent fort
    public int BonusStrengthPerFort = 1;

    #endregion

    #region Methods

    protected override void Awake()
    {
        base.Awake();
        _producer = GetComponent<StatBonusProducer>();
        // Captured before any refresh writes to StatValue, so fort bonuses are added to the
        // original value instead of piling up.
        _baseProductionValue = _producer.StatValue;

        _neighborTowns = new List<Town>();
    }

    public override void Initialize()
    {
        // The value is set before base.Initialize runs.
        RefreshProductionValue();
        base.Initialize();
    }

    protected override string[] GetDescriptionArgs()
    {
        // The producer is looked up here if Awake has not cached it yet.
        if (_producer == null) _producer = GetComponent<StatBonusProducer>();
        return new string[] { _producer.StatValue.ToString(), _producer.SpawnDelay.ToString(), BonusStrengthPerFort.ToString() };
    }

    void OnTownTypeChanged(TownType townType)
    {
        RefreshProductionValue();
    }

    void RefreshProductionValue()
    {
        // Towns are gathered only while the list is empty, which prevents duplicate entries and
        // subscriptions. An area with no neighbouring towns is rescanned on every refresh.
        if (_neighborTowns.Count == 0)
        {
            List<Node> neighbors = HostWorldArea.GetNeighbors(this);
            for (int i = 0; i < neighbors.Count; i++)
            {
                var town = neighbors[i] as Town;
                if (town != null)
                {
                    _neighborTowns.Add(town);
                    town.TownTypeChanged += OnTownTypeChanged;
                }
            }
        }

        int numForts = 0;
        for (int i = 0; i < _neighborTowns.Count; i++)
        {
            if (_neighborTowns[i].TownType.name == "Fort")
            {
                numForts++;
            }
        }

        // Example: a base of 3 with two neighbouring forts and a bonus of 1 gives 3 + 2 × 1 = 5.
        _producer.StatValue = _baseProductionValue + (numForts * BonusStrengthPerFort);
    }

    protected override void OnDestroy()
    {
        for (int i = 0; i < _neighborTowns.Count; i++)
        {
            _neighborTowns[i].TownTypeChanged -= OnTownTypeChanged;
        }

        base.OnDestroy();
    }

    public override void LoadConnections(System.IO.BinaryReader reader)
    {
        // Recomputes before the base load so the loaded state starts with an up-to-date value.
        RefreshProductionValue();
        base.LoadConnections(reader);
    }

    #endregion
}
