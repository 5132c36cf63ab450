using UnityEngine;
using System.IO;

/// <summary>
/// A water cell. Plain water blocks movement (NodeFactory.BlocksMovement); a water node without a
/// sprite of its own shows its area's water.
/// </summary>
public class Water : Node
{
    public override void Initialize()
    {
        RefreshSprite();
        base.Initialize();
    }

    public override void LoadObjects(BinaryReader reader)
    {
        // A load skips Initialize, so the sprite is set here as well.
        RefreshSprite();
        base.LoadObjects(reader);
    }

    void RefreshSprite()
    {
        if (Renderer != null && Renderer.sprite == null)
        {
            Renderer.sprite = HostWorldArea.Skin.WaterBase;
        }
    }
}
