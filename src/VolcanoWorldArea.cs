using UnityEngine;

/// <summary>
/// The last area: no towns but the Doom Tower with its offering pots, among volcanoes and rocks.
/// Its boss comes from the tower once the doom clock runs out.
/// </summary>
public class VolcanoWorldArea : WorldArea {
    protected override void Awake() {
        _hasDoomTower = true;
        base.Awake();
    }

    public override void Generate() {
        base.Generate();

        PlaceNodesRandomly(NodeType.Volcano, 2);
        PlaceNodesRandomly(NodeType.Rock, 6);
        PlaceNodesRandomly(NodeType.GiantGrave, 1);
    }
}
