using UnityEngine;

/// <summary>
/// The starting area: four towns, lairs of trolls and woods full of forests to clear.
/// </summary>
public class ForestWorldArea : WorldArea {
    public override void Generate() {
        base.Generate();

        PlaceForestsRandomly(10);
        PlaceRuinsRandomly(1);
        PlaceNodesRandomly(NodeType.Shop, 1);
        PlaceNodesRandomly(NodeType.Rock, 3);
        PlaceNodesRandomly(NodeType.SpiritStatue, 1);
    }
}
