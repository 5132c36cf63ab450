/*
 * Orients a build location toward the town it sits next to by choosing one of four directional
 * sprites. The direction is recomputed after Initialize and after LoadConnections, once neighbors
 * are in place.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class BuildLocation : Node
{
    private Direction _side;

    public Sprite WestSprite;
    public Sprite NorthSprite;
    public Sprite EastSprite;
    public Sprite SouthSprite;

    /// <summary>
    /// Changing the side swaps the renderer's sprite to the matching one of the four. Any other
    /// Direction value leaves the sprite as it is.
    /// </summary>
    public Direction Side
    {
        get
        {
            return _side;
        }
        set
        {
            // The sprite is only updated when the value actually changes. Setting the same side
            // again does nothing.
            if( _side != value)
            {
                _side = value;
                switch (_side)
                {
                    case Direction.West:
                        Renderer.sprite = WestSprite;
                        break;
                    case Direction.North:
                        Renderer.sprite = NorthSprite;
                        break;
                    case Direction.East:
                        Renderer.sprite = EastSprite;
                        break;
                    case Direction.South:
                        Renderer.sprite = SouthSprite;
                        break;
                    default:
                        break;
                }
            }
        }
    }

    public override void Initialize()
    {
        base.Initialize();
        RefreshDirection();
    }

    private void RefreshDirection()
    {
        // Find Neighbor Town
        List<Node> neighbors = HostWorldArea.GetNeighbors(this);
        // Set direction based on that
        for (int neighborCounter = 0; neighborCounter < neighbors.Count; neighborCounter++)
        {
            // The first neighbor that is a Town and whose offset maps to a direction decides the
            // side. Later towns are ignored.
            if (neighbors[neighborCounter] != null
            && neighbors[neighborCounter].type == NodeType.Town)
            {
                // The offset is this node's coordinates minus the town's, so it points from the
                // town toward the build location.
                Coords deltaCoords = this.WorldAreaCoords - neighbors[neighborCounter].WorldAreaCoords;
                Direction direction = Direction.None;
                if (Coords.CoordsToDirection(deltaCoords, out direction))
                {
                    this.Side = direction;
                    break;
                }
            }
        }
    }

    public override void LoadConnections(BinaryReader reader)
    {
        base.LoadConnections(reader);
        RefreshDirection();
    }
}
