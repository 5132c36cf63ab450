using UnityEngine;

/// <summary>
/// A haunted marsh: one of its towns is a ghost town, and a hidden cave and a sword in a stone lie
/// in its woods. Its boss is a vampire (WorldArea.SpawnBoss).
/// </summary>
public class SwampWorldArea : WorldArea {
    public override void Generate() {
        base.Generate();

        PlaceForestsRandomly(6);
        PlaceRuinsRandomly(1);
        PlaceNodesRandomly(NodeType.HiddenCave, 1);
        PlaceNodesRandomly(NodeType.SwordInStone, 1);
        PlaceNodesRandomly(NodeType.GiantGrave, 1);
        PlaceNodesRandomly(NodeType.SpiritStatue, 1);

        if (Towns.Count > 0) {
            Towns[Random.Range(0, Towns.Count)].Haunted = true;
        }
    }
}
