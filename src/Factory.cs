/*
 * Gold-producing farm whose output grows with the number of mates in the towns next to it. The
 * neighbor towns are collected once, and each one's MateCountChanged event recomputes the
 * producer's Money loot. The subscriptions are removed in OnDestroy.
 */
using System.Collections.Generic;
using System.IO;
using I2.Loc;
using UnityEngine;

public class Factory : Farm
{
    /// <summary>
    /// Filled on the first refresh that finds a town. While it stays empty, each refresh scans the
    /// neighbors again.
    /// </summary>
    private List<Town> _neighborTowns; // used to calculate gold rate
    private int _baseProductionValue;
    public int BonusGoldPerMate = 100;

    protected override void Awake()
    {
        base.Awake();
        if (_producer == null)
        {
            _producer = GetComponent<StatBonusProducer>();
        }
        // The configured StatValue is captured before any refresh, so bonuses are always added to
        // the original base.
        _baseProductionValue = _producer.StatValue;
        _neighborTowns = new List<Town>();
        Description = GetDescription();
    }

    public override void Initialize()
    {
        RefreshProductionValue();
        base.Initialize();
    }

	private void OnMateCountChanged(int mateCount)
    {
        RefreshProductionValue();
    }
    private void RefreshProductionValue()
    {
        // Collect all neighbor Towns
        if (_neighborTowns.Count == 0)
        {
            List<Node> neighbors = this.HostWorldArea.GetNeighbors(this);
            for (int counter = 0; counter < neighbors.Count; counter++)
            {
                Town town = neighbors[counter] as Town;
                if (town != null)
                {
                    _neighborTowns.Add(town);
                    town.MateCountChanged += OnMateCountChanged;
                }
            }
        }
        int mateCount = 0;
        for (int counter = 0; counter < _neighborTowns.Count; counter++)
        {
            mateCount += _neighborTowns[counter].Mates.Count;
        }
        // The output is the base plus BonusGoldPerMate for each mate. For example, a base of 200
        // with two towns holding 1 and 2 mates gives 200 + 3 * 100 = 500.
        _producer.Loot = LootFactory.Create(StatBonusType.Money, _baseProductionValue + (mateCount * BonusGoldPerMate));
    }

    protected override void OnDestroy()
    {
        for (int counter = 0; counter < _neighborTowns.Count; counter++)
        {
            _neighborTowns[counter].MateCountChanged -= OnMateCountChanged;
        }
        base.OnDestroy();
    }

    public override void LoadConnections(BinaryReader reader)
    {
        base.LoadConnections(reader);
        // Recomputed once the neighbors exist after loading.
        RefreshProductionValue();
    }
}
