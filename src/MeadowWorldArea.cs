using UnityEngine;

/// <summary>
/// Open farmland: flower patches, a gold mine and the traders.
/// </summary>
public class MeadowWorldArea : WorldArea {
    public override void Generate() {
        base.Generate();

        PlaceForestsRandomly(4);
        PlaceRuinsRandomly(1);
        PlaceNodesRandomly(NodeType.FlowerPatch, 3);
        PlaceNodesRandomly(NodeType.GoldMine, 1);
        PlaceNodesRandomly(NodeType.Shop, 1);
        PlaceNodesRandomly(NodeType.TraderShop, 1);
        PlaceNodesRandomly(NodeType.SpiritStatue, 1);
    }
}
