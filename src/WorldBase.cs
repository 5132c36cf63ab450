/*
 * Shared base for grids of WorldAreas. Awake collects the child areas, numbers them in array order
 * and subscribes to each area's move-completion event. Generate runs once per instance.
 * MoveCharacters counts outstanding areas and raises MoveCharactersComplete after the last one
 * reports back. PositionToCoords maps positions relative to this object onto 11-unit cells.
 * Subclasses supply node lookup and the two-phase save and load.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// WorldBase.cs
/// 
/// Servers as a base class for World and BossWorld
/// </summary>

public abstract class WorldBase : MonoBehaviour
{
	#region Variables

	bool _generated;

	/// <summary>
	/// Dictionary to keep track of ID's for individual WorldAreas
	/// </summary>
	Dictionary<WorldArea, int> _worldAreaIndices;

	int _pendingMoves;

	#endregion

	#region Events

	public event System.Action MoveCharactersComplete;

	#endregion

	#region Properties

	public WorldArea[] WorldAreas { get; protected set; }

	#endregion

	#region Unity Functions

	protected virtual void Awake()
	{
		WorldAreas = GetComponentsInChildren<WorldArea>();
		_worldAreaIndices = new Dictionary<WorldArea, int>();

		for(int i = 0, aSize = WorldAreas.Length; i < aSize; i++)
		{
			WorldAreas[i].MoveCharactersComplete += OnMoveCharactersComplete;
			// Indices follow GetComponentsInChildren order, so an area's index equals its position
			// in WorldAreas.
			_worldAreaIndices.Add(WorldAreas[i], i);
		}
	}

	#endregion

	#region Generation Functions

	public virtual void Generate()
	{
		if(_generated) return;

		_generated = true;
		for(int i = 0, aSize = WorldAreas.Length; i < aSize; i++)
		{
			WorldAreas[i].Generate();
		}
	}

	#endregion
	
	public void TurnStarted()
	{
		for(int i = 0, aSize = WorldAreas.Length; i < aSize; i++)
			WorldAreas[i].TurnStarted();
	}

	public void MoveCharacters()
	{
		int count = WorldAreas.Length;
		// The count is set before any area moves, so completions raised during the loop still
		// count down from the full total. With no areas, nothing fires.
		_pendingMoves = count;
		for(int i = 0; i < count; i++)
			WorldAreas[i].MoveCharacters();
	}

	void OnMoveCharactersComplete()
	{
		_pendingMoves--;
		if(_pendingMoves <= 0 && MoveCharactersComplete != null)
			MoveCharactersComplete();
	}

	#region Coordinate Conversions

	protected Coords PositionToCoords(Vector3 position)
	{
		position -= transform.position;

		// Example: a relative position of (22.4, 10.6) divides to (2.04, 0.96) and rounds to cell
		// (2, 1).
		return new Coords() {
			x = Mathf.RoundToInt(position.x / 11f),
			y = Mathf.RoundToInt(position.y / 11f) };
	}

	protected Vector3 CoordsToPosition(Coords coords)
	{
		return new Vector3(coords.x * 11, coords.y * 11);
	}

	#endregion

	public abstract bool IsOpen(Vector3 position);
	public abstract Node GetNode(Vector2 position);

	public void CloseAll()
	{
		for(int i = 0; i < WorldAreas.Length; i++)
			WorldAreas[i].CloseAll();
	}

	public void OnNewGenerationStarted()
	{
		for(int i = 0; i < WorldAreas.Length; i++)
			WorldAreas[i].OnNewGenerationStarted();
	}

	public int GetWorldAreaIndex(WorldArea worldArea)
	{
		// Returns -1 for null, or for areas not registered at Awake.
		int index = -1;

		if(worldArea != null && _worldAreaIndices.ContainsKey(worldArea))
			index = _worldAreaIndices[worldArea];

		return index;
	}

	public abstract void SaveObjects(BinaryWriter writer);
	public abstract void LoadObjects(BinaryReader reader);

	public abstract void SaveConnections(BinaryWriter writer);
	public abstract void LoadConnections(BinaryReader reader);
}
