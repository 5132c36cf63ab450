/*
 * Holds one area's sprite sets plus its fodder type and boss prefab. WorldAreaBorder indexes
 * BorderCorners by corner child. It picks BorderPaths by slot: 0 to 1 for east and west, 2 to 5
 * for north and south, chosen by the parity of the path height.
 */
using UnityEngine;

/// <summary>
/// WorldAreaSkin.cs
/// 
/// Defines a sprites to use when filling a WorldArea
/// </summary>

public class WorldAreaSkin : MonoBehaviour
{
	public CharacterType FodderType;
	public GameObject BossPrefab;

	[Space]

	public Sprite BackgroundFill;
	public Sprite[] EmptyDetails;

	[Space]

	public Sprite[] Forest;
	public Sprite[] ForestCleared;
	public Sprite ForestBackground;
	public Sprite TownBackground;

	[Space]

	public Sprite[] Rock;
	public Sprite[] RockCleared;

	[Space]

	public Sprite WaterBase;
	public Texture WaterSurface;
	public Sprite[] WaterEdges;
	public Sprite[] WaterCorners;
	public Sprite[] WaterCornersConvex;

	[Space]

	public Sprite[] BorderCorners;
	public Sprite[] BorderSide;
	public Sprite[] BorderNorth;
	public Sprite[] BorderSouth;
	public Sprite[] BorderPaths;
}
