using UnityEngine;

/// <summary>
/// Three towns on islands: water, docks, chests washed ashore and thunderstorms roaming the sea.
/// </summary>
public class IslandWorldArea : WorldArea {
    protected override void Awake() {
        _townCount = 3;
        base.Awake();
    }

    public override void Generate() {
        base.Generate();

        PlaceNodesRandomly(NodeType.Water, 4);
        PlaceNodesRandomly(NodeType.Dock, 2);
        PlaceNodesRandomly(NodeType.LockedChest, 2);
        PlaceForestsRandomly(3);
        PlaceNodesRandomly(NodeType.SpiritStatue, 1);
        SpawnThunderstormsRandomly(2);
    }
}
