/*
 * Dresses a WorldArea's outer ring. Awake caches the parent area and its four side transforms.
 * Generate then fills corner and side sprites, opens linked paths toward the east and south
 * neighbors, and marks every still-empty perimeter cell as a Border node. The area's Neighbors
 * must be set before Generate, because SetPath reads them. Save and Load write and read side
 * sprite names in one fixed order, so a load restores the same look.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// WorldAreaBorder.cs
/// 
/// Sets border for WorldArea.
/// </summary>

public class WorldAreaBorder : MonoBehaviour
{
	#region Variables

	WorldArea _worldArea;

	#endregion

	#region Properties

	public Transform[] Sides { get; set; }

	#endregion

	#region Unity Functions

	void Awake()
	{
		_worldArea = transform.parent.GetComponent<WorldArea>();

		Sides = new Transform[4];

		// SetPath subtracts one from a Direction value to index this array, so the order West,
		// North, East, South must match that value.
		Sides[0] = transform.Find("West");
		Sides[1] = transform.Find("North");
		Sides[2] = transform.Find("East");
		Sides[3] = transform.Find("South");
	}

	#endregion
	
	public void Generate()
	{
		WorldAreaSkin skin = transform.parent.GetComponent<WorldAreaSkin>();

		SpriteRenderer[] cornerSprites = transform.Find("Corners").GetComponentsInChildren<SpriteRenderer>();
		for(int i = 0; i < cornerSprites.Length; i++)
			cornerSprites[i].sprite = skin.BorderCorners[i];

		SetBorderSprites(Sides[0], skin.BorderSide);
		SetBorderSprites(Sides[1], skin.BorderNorth);
		SetBorderSprites(Sides[2], skin.BorderSide);
		SetBorderSprites(Sides[3], skin.BorderSouth);

		// Each area opens only east and south, and the neighbor's facing side is set in the same
		// call, so each shared edge gets one path. This runs before the perimeter loop, so the
		// path cells are already occupied and the loop skips them instead of placing Border nodes
		// there.
		SetPath(Direction.East);
		SetPath(Direction.South);

		for(int y = 0; y < _worldArea.WorldHeight; y++)
			for(int x = 0; x < _worldArea.WorldWidth; x++)
				if(x == 0 || x == _worldArea.WorldWidth - 1 || y == 0 || y == _worldArea.WorldHeight - 1)
					if(_worldArea.GetNodeAt(x, y) == null)
						_worldArea.PlaceNode(NodeType.Border, x, y, true);
	}

	void SetBorderSprites(Transform parent, Sprite[] variations)
	{
		SpriteRenderer[] sprites = parent.GetComponentsInChildren<SpriteRenderer>();
		// Only empty slots are filled, so path sprites that a neighbor's SetPath already set on
		// this area are kept.
		for(int i = 0; i < sprites.Length; i++)
			if(sprites[i].sprite == null)
				sprites[i].sprite = variations[Random.Range(0, variations.Length)];
	}

	void SetPath(Direction direction)
	{
		WorldArea neighbor = _worldArea.Neighbors[(int)direction - 1];
		if(neighbor != null)
		{
			WorldAreaBorder neighborBorder = neighbor.Border;

			// Random path height
			int height = Random.Range(1, 9);
			int spriteVariation = (height - 1) / 2;

			SpriteRenderer borderSprite = Sides[(int)direction - 1].GetChild(spriteVariation).GetComponent<SpriteRenderer>();
			SpriteRenderer neighborBorderSprite = neighborBorder.Sides[(int)DirectionHelper.Flip(direction) - 1].GetChild(spriteVariation).GetComponent<SpriteRenderer>();

			Coords pathCoords = new Coords(0, 0);
			Coords neighborPathCoords = new Coords(0, 0);

			if(direction == Direction.North)
			{
				pathCoords.x = height;
				pathCoords.y = _worldArea.WorldHeight - 1;

				neighborPathCoords.x = height;
				neighborPathCoords.y = 0;

				borderSprite.sprite = _worldArea.Skin.BorderPaths[2 + (height % 2)];				// Alternate variations based on even / odd heights
				neighborBorderSprite.sprite = neighbor.Skin.BorderPaths[4 + (height % 2)];			// Alternate variations based on even / odd heights
			}
			else if(direction == Direction.South)
			{
				pathCoords.x = height;
				pathCoords.y = 0;

				neighborPathCoords.x = height;
				neighborPathCoords.y = _worldArea.WorldHeight - 1;

				borderSprite.sprite = _worldArea.Skin.BorderPaths[4 + (height % 2)];				// Alternate variations based on even / odd heights
				neighborBorderSprite.sprite = neighbor.Skin.BorderPaths[2 + (height % 2)];			// Alternate variations based on even / odd heights
			}
			else
			{
				if(direction == Direction.West)
				{
					pathCoords.x = 0;
					neighborPathCoords.x = _worldArea.WorldWidth - 1;
				}
				else
				{
					pathCoords.x = _worldArea.WorldWidth - 1;
					neighborPathCoords.x = 0;
				}

				pathCoords.y = height;
				neighborPathCoords.y = height;

				borderSprite.sprite = _worldArea.Skin.BorderPaths[height % 2];						// Alternate variations based on even / odd heights
				neighborBorderSprite.sprite = neighbor.Skin.BorderPaths[height % 2];				// Alternate variations based on even / odd heights
			}

			BorderPath borderPath = _worldArea.PlaceNode(NodeType.BorderPath, pathCoords, true) as BorderPath;
			BorderPath neighborBorderPath = neighbor.PlaceNode(NodeType.BorderPath, neighborPathCoords, true) as BorderPath;
			// Each path points at the other, so travel works both ways across the edge.
			borderPath.Destination = neighborBorderPath;
			neighborBorderPath.Destination = borderPath;
		}
	}

	/// <summary>
	/// Writes one name per side child renderer, in Sides order. Corner sprites are not written.
	/// </summary>
	public void Save(BinaryWriter writer)
	{
		foreach(Transform side in Sides)
		{
			SpriteRenderer[] sprites = side.GetComponentsInChildren<SpriteRenderer>();
			foreach(SpriteRenderer sprite in sprites)
				writer.Write(sprite.sprite.name);
		}
	}

	public void Load(BinaryReader reader)
	{
		Sprite[][] spriteArrays =
		{
			_worldArea.Skin.BorderSide,
			_worldArea.Skin.BorderNorth,
			_worldArea.Skin.BorderSouth,
			_worldArea.Skin.BorderPaths,
		};

		// Names must be unique across the four arrays, or Add throws. A saved name that is missing
		// from them throws on lookup.
		System.Collections.Generic.Dictionary<string, Sprite> dictionary = new System.Collections.Generic.Dictionary<string, Sprite>();
		for(int i = 0; i < spriteArrays.Length; i++)
			for(int j = 0; j < spriteArrays[i].Length; j++)
				dictionary.Add(spriteArrays[i][j].name, spriteArrays[i][j]);

		foreach(Transform side in Sides)
		{
			SpriteRenderer[] sprites = side.GetComponentsInChildren<SpriteRenderer>();
			foreach(SpriteRenderer sprite in sprites)
			{
				string spriteName = reader.ReadString();
				sprite.sprite = dictionary[spriteName];
			}
		}
	}
}
