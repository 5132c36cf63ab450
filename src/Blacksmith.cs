/*
 * Adds lifespan to the town improvements around each town next to the Blacksmith, once per year
 * change. It subscribes to GameManager's YearChanged in Awake and unsubscribes in OnDestroy.
 * Initialize records the starting year, so the first change repairs only the years since then.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

public class Blacksmith : Node
{
    public int RepairPerYear;
    /// <summary>
    /// Year of the last repair. The repair amount covers every year since this value.
    /// </summary>
    private int _prevRepairYear;

    protected override string[] GetDescriptionArgs()
    {
        return new string[] { RepairPerYear.ToString() };
    }

    protected override void Awake()
    {
        base.Awake();
        GameManager.Instance.YearChanged += OnYearChanged;
    }

    public override void Initialize()
    {
        base.Initialize();
        _prevRepairYear = GameManager.Instance.CurrentYear;
    }

    private void OnYearChanged(int currentYear)
    {
        List<Node> neighbors = this.HostWorldArea.GetNeighbors(this);
        // Covers years that were skipped. For example, with _prevRepairYear 10, currentYear 13 and
        // RepairPerYear 5, the amount is 15.
        int repairValue = (currentYear - _prevRepairYear) * RepairPerYear;
        _prevRepairYear = currentYear;
        for (int neighborCounter = 0; neighborCounter < neighbors.Count; neighborCounter++)
        {
            Town town = neighbors[neighborCounter] as Town;
            if (town != null)
            {
                // Repair Improvements around Town
                List<Node> townNeighbors = this.HostWorldArea.GetNeighbors(town);
                for (int townNeighborCounter = 0; townNeighborCounter < townNeighbors.Count; townNeighborCounter++)
                {
                    TownImprovement improvement = townNeighbors[townNeighborCounter].GetComponent<TownImprovement>();
                    LifespanTracker lifespan = townNeighbors[townNeighborCounter].GetComponent<LifespanTracker>();
                    // Only neighbors that have both a TownImprovement and a LifespanTracker are
                    // repaired. An improvement next to two such towns is repaired once for each
                    // town.
                    if (improvement != null && lifespan != null)
                    {
                        lifespan.Lifespan += repairValue;
                    }
                }
            }
        }
    }

    protected override void OnDestroy()
    {
        GameManager.Instance.YearChanged -= OnYearChanged;
        base.OnDestroy();
    }

}
