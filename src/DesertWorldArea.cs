using UnityEngine;

/// <summary>
/// Three towns among sand to dig, oases, tombs and the ruins of the ancients.
/// </summary>
public class DesertWorldArea : WorldArea {
    protected override void Awake() {
        _townCount = 3;
        base.Awake();
    }

    public override void Generate() {
        base.Generate();

        PlaceNodesRandomly(NodeType.Sand, 8);
        PlaceNodesRandomly(NodeType.Oasis, 2);
        PlaceNodesRandomly(NodeType.LockedTomb, 2);
        PlaceRuinsRandomly(2);
        PlaceNodesRandomly(NodeType.GiantGrave, 1);
        PlaceNodesRandomly(NodeType.Rock, 2);
        PlaceNodesRandomly(NodeType.SpiritStatue, 1);
    }
}
