using UnityEngine;

/// <summary>
/// Creates nodes from the prefabs at Resources/Nodes/{NodeType}.
/// </summary>
public static class NodeFactory
{
    private static GameObject LoadPrefab(NodeType type)
    {
        return Resources.Load<GameObject>("Nodes/" + type.ToString());
    }

    /// <summary>
    /// Returns null when no prefab exists for the type.
    /// </summary>
    public static Node CreateNode(NodeType type)
    {
        GameObject prefab = LoadPrefab(type);
        if (prefab == null)
        {
            Debug.LogWarning("Node prefab not found: Nodes/" + type);
            return null;
        }

        Node node = GameObject.Instantiate(prefab).GetComponent<Node>();
        node.type = type;
        node.name = type.ToString();
        return node;
    }

    /// <summary>
    /// Types that no character can enter until cleared or made passable by strength: random
    /// placement keeps them away from border paths.
    /// </summary>
    public static bool BlocksMovement(NodeType type)
    {
        switch (type)
        {
            case NodeType.Border:
            case NodeType.Water:
            case NodeType.Rock:
            case NodeType.GiantGrave:
            case NodeType.SpiritStatue:
            case NodeType.SwordInStone:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// The map sprite of the type's prefab.
    /// </summary>
    public static Sprite GetIcon(NodeType type)
    {
        Sprite icon = null;
        GameObject prefab = LoadPrefab(type);
        if (prefab != null)
        {
            SpriteRenderer renderer = prefab.GetComponent<SpriteRenderer>();
            if (renderer != null)
            {
                icon = renderer.sprite;
            }
        }
        return icon;
    }
}
