using System.IO;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// World.cs
/// 
/// Represents the grid of WorldArea objects that make up the world
/// </summary>

public class World : WorldBase
{
	#region Variables

	int WORLD_WIDTH = 3;							// Number of columns in world
	int WORLD_HEIGHT = 3;							// Number of rows in world

	WorldArea[,] _worldAreaMap;
	List<Coords> _availableLocations;				// List of locations that can have WorldAreas placed at them (no duplicates)

	#endregion

	#region Properties

	public Quest ConnectStationsQuest { get; private set; }

	public ChecklistQuest VisitAllWorldsQuest { get; private set; }

	public KillAllBossesQuest KillAllBossesQuest { get; private set; }

	//	============================================================
	//	Flying
	//	============================================================

	/// <summary>
	/// The Caravan Node on the map
	/// Only one allowed at the time
	/// </summary>
	Node _caravan;

	#endregion

	#region Unity Functions

	protected override void Awake()
	{
		base.Awake();

		_worldAreaMap = new WorldArea[WORLD_WIDTH, WORLD_HEIGHT];
	}

	#endregion

	#region Generation Functions

	/// <summary>
	/// Randomly chains WorldAreas together
	/// </summary>
	public override void Generate()
	{
		_worldAreaMap = new WorldArea[WORLD_WIDTH, WORLD_HEIGHT];

		// Each area not matched by name takes one of these without replacement, so at most three
		// such areas are allowed before the list runs out.
		List<int> difficulties = new List<int>() { 2, 2, 3 };

		WorldArea forest = null;
		WorldArea volcano = null;
		List<WorldArea> worldAreaDifficultyList = new List<WorldArea>();
		List<WorldArea> appearOnceWorldAreaList = new List<WorldArea>();

		// Forest is placed first at a corner and Volcano last, with the highest difficulty; Meadow
		// and the others fill the grid in between.
		for(int i = 0; i < WorldAreas.Length; i++)
		{
			int difficulty = 1;

			switch(WorldAreas[i].name)
			{
				case "Forest Area":
					forest = WorldAreas[i];
					difficulty = 1;
					break;
				case "Meadow Area":
					difficulty = 1;
					worldAreaDifficultyList.Add(WorldAreas[i]);
					appearOnceWorldAreaList.Add(WorldAreas[i]);
					break;
				case "Volcano Area":
					volcano = WorldAreas[i];
					difficulty = 4;
					break;
				default:
					int index = Random.Range(0, difficulties.Count);
					difficulty = difficulties[index];
					difficulties.RemoveAt(index);
					worldAreaDifficultyList.Add(WorldAreas[i]);
					appearOnceWorldAreaList.Add(WorldAreas[i]);
					break;
			}

			WorldAreas[i].Difficulty = difficulty;
		}

		_availableLocations = new List<Coords>();

		// Pick a random corner to add
		List<Coords> corners = new List<Coords>();
		corners.Add(new Coords(0, 0));
		corners.Add(new Coords(WORLD_WIDTH - 1, 0));
		corners.Add(new Coords(WORLD_WIDTH - 1, WORLD_HEIGHT - 1));
		corners.Add(new Coords(0, WORLD_HEIGHT - 1));
		
		// Placement starts from a single random corner so that the rest of the map grows outward
		// from it.
		int location = Random.Range(0, corners.Count);
		_availableLocations.Add(corners[location]);

		Coords areaCoords = PlaceWorldAreaRandomly(forest);

		// Randomly place world areas
		AddEmptyNeighbors(areaCoords);
		// Areas are placed in waves: each wave uses the frontier cells known so far, then adds
		// their empty neighbours. If the frontier runs dry while areas remain, the outer loop
		// never ends.
		while(worldAreaDifficultyList.Count > 0)
		{
			List<Coords> addNeighborsList = new List<Coords>();
			while(_availableLocations.Count > 0 && worldAreaDifficultyList.Count > 0)
			{
				int index = Random.Range(0, worldAreaDifficultyList.Count);
				WorldArea worldArea = worldAreaDifficultyList[index];
				worldAreaDifficultyList.RemoveAt(index);
				addNeighborsList.Add(PlaceWorldAreaRandomly(worldArea));
			}
			for(int i = 0; i < addNeighborsList.Count; i++)
				AddEmptyNeighbors(addNeighborsList[i]);
		}

		// Place Volcano
		PlaceWorldAreaRandomly(volcano);

		// Set links to adjacent world areas
		SetAreaNeighbors();

		// Create world quests
		CreateWorldQuests();

		// Create borders and paths
		for(int i = 0; i < WorldAreas.Length; i++)
			WorldAreas[i].Border.Generate();

		// Borders are generated before base.Generate, so path and border nodes are already in each
		// area when its contents are generated.
		base.Generate();

		// Generate Fountain of Youth
		if(appearOnceWorldAreaList.Count > 0)
		{
			int index = Random.Range(0, appearOnceWorldAreaList.Count);
			List<Node> nodeList = appearOnceWorldAreaList[index].PlaceNodesRandomly(NodeType.FountainOfYouth, 1);
			if(nodeList[0] && nodeList[0].GetComponent<StatBonusProducer>())
				nodeList[0].GetComponent<StatBonusProducer>().SpawnLoot();
			appearOnceWorldAreaList.RemoveAt(index);
		}
	}

	void CreateWorldQuests()
	{
		ConnectStationsQuest = QuestFactory.CreateConnectStations();
		ConnectStationsQuest.Discovered = true;
		ConnectStationsQuest.NewInfo = false;
		GameManager.Instance.QuestManager.AddQuest(ConnectStationsQuest, null, true);

		VisitAllWorldsQuest = QuestFactory.CreateVisitAllWorlds();
		VisitAllWorldsQuest.TotalListItems = WorldAreas.Length;
		VisitAllWorldsQuest.Discovered = true;
		VisitAllWorldsQuest.NewInfo = false;

		GameManager.Instance.QuestManager.AddQuest(VisitAllWorldsQuest, null, true);

		KillAllBossesQuest = QuestFactory.CreateKillAllBosses();

		KillAllBossesQuest.TotalListItems = WorldAreas.Length;

		KillAllBossesQuest.Discovered = true;
		KillAllBossesQuest.NewInfo = false;
		GameManager.Instance.QuestManager.AddQuest(KillAllBossesQuest, null, true);
	}

	/// <summary>
	/// Loops through WorldArea grid to create links between WorldArea objects
	/// </summary>
	void SetAreaNeighbors()
	{
		for(int y = 0; y < WORLD_HEIGHT; y++)
		{
			for(int x = 0; x < WORLD_WIDTH; x++)
			{
				WorldArea worldArea = _worldAreaMap[x, y];

				if(worldArea != null)
				{
					Coords coords = new Coords(x, y);
					Coords[] sideCoords = Coords.SideCoords;

					// Neighbors[i] follows the order of Coords.SideCoords; WorldAreaBorder indexes
					// the same array with (int)direction - 1.
					for(int i = 0; i < sideCoords.Length; i++)
					{
						Coords neighborCoords = coords + sideCoords[i];
						WorldArea neighbor = null;

						if(InRange(neighborCoords))
							neighbor = _worldAreaMap[neighborCoords.x, neighborCoords.y];

						worldArea.Neighbors[i] = neighbor;
					}
				}
			}
		}
	}

	Coords PlaceWorldAreaRandomly(WorldArea worldArea)
	{
		// For a null area this returns (-1, -1) and uses no location.
		Coords coords = new Coords(-1, -1);

		if(worldArea != null)
		{
			int index = Random.Range(0, _availableLocations.Count);
			coords = _availableLocations[index];

			worldArea.transform.position = CoordsToPosition(coords);

			_worldAreaMap[coords.x, coords.y] = worldArea;

			_availableLocations.RemoveAt(index);
		}

		return coords;
	}

	#region Flying

	public bool CaravanCreated()
	{
		if(_caravan != null)
			return true;
		return false;
	}

	/// <summary>
	/// Checks whether any WorldArea already holds AirshipNodes
	/// </summary>
	public bool AirshipsCreated()
	{
		for(int i = 0; i < WorldAreas.Length; i++)
		{
			if(WorldAreas[i].Airships != null && WorldAreas[i].Airships.Count > 0) 
				return true;
		}
		return false;
	}
	public GameObject[] CreateAirshipRandomly(int airshipStyle = 1, bool bypassToPlayerWorldArea = false)
	{
		List<WorldArea> worldAreaList = new List<WorldArea>();
		GameObject[] subscribeObj = new GameObject[2];

		int playerCurrentIndex = 0;

		for(int i = 0; i < WorldAreas.Length; i++)
		{
			// Volcano areas never get airships. Both halves must land in different areas, so at
			// least two non-Volcano areas are needed.
			if((WorldAreas[i] as VolcanoWorldArea) == null)
			{
				worldAreaList.Add(WorldAreas[i]);

				if(GameManager.Instance.Player && WorldAreas[i] == GameManager.Instance.Player.HostWorldArea)
					playerCurrentIndex = worldAreaList.Count - 1;
			}  
		}
		// Choose if want to put it Player current WorldArea
		int index = Random.Range(0, worldAreaList.Count);
		// playerCurrentIndex indexes the filtered list, so it points at the player's area.
		if(bypassToPlayerWorldArea) index = playerCurrentIndex;

		worldAreaList[index].Airships = worldAreaList[index].PlaceNodesRandomly(NodeType.Airship1, 1);

		Node airship = worldAreaList[index].Airships[0];
		Debug.Log("placing airship1 Part 1 in " + worldAreaList[index].name + " name: " + airship.GetName());

		subscribeObj[0] = airship.gameObject;
		worldAreaList.RemoveAt(index);

		index = Random.Range(0, worldAreaList.Count);
		worldAreaList[index].Airships = worldAreaList[index].PlaceNodesRandomly(NodeType.Airship1, 1);
		subscribeObj[1] = worldAreaList[index].Airships[0].gameObject;

		(worldAreaList[index].Airships[0] as Airship).ConnectedAirship = airship as Airship;
		(airship as Airship).ConnectedAirship = worldAreaList[index].Airships[0] as Airship;

		// Only one airship of the pair is shown: the one in the player's area when bypassing,
		// otherwise the second one.
		if(bypassToPlayerWorldArea)
			(airship as Airship).ConnectedAirship.Renderer.enabled = false;
		else (airship as Airship).Renderer.enabled = false;
		Debug.Log("placing airship1 Part 2 in " + worldAreaList[index].name + " name: " + worldAreaList[index].Airships[0].GetName());

		return subscribeObj;
	}
	public GameObject[] MoveAirship(int airshipStyle = 1, bool bypassToPlayerWorldArea = false)
	{
		for(int i = 0; i < WorldAreas.Length; i++)
		{
			if(WorldAreas[i].Airships != null && WorldAreas[i].Airships.Count > 0) 
			{
				// Removing at j while j increases skips every other entry.
				for(int j = 0; j < WorldAreas[i].Airships.Count; j++)
				{
					WorldAreas[i].Airships[j].Renderer.enabled = true;
					WorldAreas[i].PlaceNode(NodeType.Empty, WorldAreas[i].Airships[j].WorldAreaCoords, true);
					WorldAreas[i].Airships.RemoveAt(j);
				}
			}
		}
		return CreateAirshipRandomly(airshipStyle, bypassToPlayerWorldArea);
	}
	public GameObject MoveCaravan()
	{
		// The old caravan cell is replaced by an empty node before a new one is made, keeping a
		// single caravan on the map.
		if(_caravan != null)
		{
			_caravan.HostWorldArea.PlaceNode(NodeType.Empty, _caravan.WorldAreaCoords, true);
			_caravan = null;

		}
		CreateCaravanRandomly();
		if(_caravan != null)
			return _caravan.gameObject;
		else return null;
	}
	public GameObject CreateCaravanRandomly()
	{
		List<WorldArea> worldAreaList = new List<WorldArea>();
		for(int i = 0; i < WorldAreas.Length; i++)
		{
			// Caravans are never placed in Forest areas.
			if((WorldAreas[i] as ForestWorldArea) == null)
			{
				worldAreaList.Add(WorldAreas[i]);
			}  
		}

		int index = Random.Range(0, worldAreaList.Count);			

		_caravan = worldAreaList[index].PlaceNodesRandomly(NodeType.Caravan, 1)[0];
		Debug.Log("placing Caravan in " + worldAreaList[index].name + " name: " + _caravan.GetName());

		return _caravan.gameObject;

	}

	/// <summary>
	/// Called when a new area is placed, makes sure we keep track of what potential areas can be placed with an additional area
	/// </summary>
	/// <param name="coords">Coords of the new area</param>
	void AddEmptyNeighbors(Coords coords)
	{
		foreach(Coords sideCoords in Coords.SideCoords)
		{
			Coords neighborCoords = coords + sideCoords;

			// Check if neighbor is within world bounds
			if(InRange(neighborCoords) &&
				_worldAreaMap[neighborCoords.x, neighborCoords.y] == null && 
				!_availableLocations.Contains(neighborCoords))
			{
				// Add neighbor to list of potential WorldArea locations
				_availableLocations.Add(neighborCoords);
			}
		}
	}

	/// <summary>
	/// Check if coordinates are within the bounds of the world
	/// </summary>
	/// <returns><c>true</c>, if coordinates are within the bounds of the world, <c>false</c> if coordinates are outside the bounds of the world.</returns>
	/// <param name="coords">Coords.</param>
	bool InRange(Coords coords)
	{
		bool inRange = false;

		if(coords.x >= 0 && coords.x < WORLD_WIDTH && coords.y >= 0 && coords.y < WORLD_HEIGHT)
			inRange = true;

		return inRange;
	}

	#endregion

	/// <summary>
	/// Determines if a transporter would be open at a given position
	/// Used to determine if a transporter warp can occur
	/// </summary>
	/// <returns><c>true</c> if transporter warp can occur; <c>false</c> otherwise.</returns>
	/// <param name="position">World position.</param>
	public override bool IsOpen(Vector3 position)
	{
		bool open = false;

		Coords coords = PositionToCoords(position);

		if(InRange(coords))
		{
			WorldArea worldArea = _worldAreaMap[coords.x, coords.y];
			if(worldArea != null)
				open = worldArea.Clouds.IsOpen(position);
		}

		return open;
	}

	public override Node GetNode(Vector2 position)
	{
		Node node = null;

		Coords coords = PositionToCoords(position);

		if(InRange(coords))
		{
			WorldArea worldArea = _worldAreaMap[coords.x, coords.y];
			if(worldArea != null)
				node = worldArea.GetNodeAt(position);
		}

		return node;
	}

	#endregion

	#region Save / Load

	public override void SaveObjects(BinaryWriter writer)
	{
		for(int i = 0; i < WorldAreas.Length; i++)
			WorldAreas[i].SaveObjects(writer);
	}

	/// <summary>
	/// Called Before SaveLoadManager.LoadTurn (to create appropriate objects and place them in the proper position)... AFTER the WorldAreas have already been placed
	/// </summary>
	public override void LoadObjects(BinaryReader reader)
	{
		SaveLoadManager.Log("World.LoadObjects");

		// First load each world area and it's border / WorldAreaGateways
		for(int i = 0; i < WorldAreas.Length; i++)
		{
			// The area's position is restored by its own load, so the grid cell is worked out only
			// after loading.
			WorldAreas[i].LoadObjects(reader);

			Coords coords = PositionToCoords(WorldAreas[i].transform.position);
			_worldAreaMap[coords.x, coords.y] = WorldAreas[i];
		}
	}

	public override void SaveConnections(BinaryWriter writer)
	{
		for(int i = 0; i < WorldAreas.Length; i++)
			WorldAreas[i].SaveConnections(writer);

		// Quest indices are read back as single bytes, so the load side assumes each index fits in
		// one byte.
		writer.Write(GameManager.Instance.QuestManager.GetQuestIndex(ConnectStationsQuest));
		writer.Write(GameManager.Instance.QuestManager.GetQuestIndex(VisitAllWorldsQuest));
		writer.Write(GameManager.Instance.QuestManager.GetQuestIndex(KillAllBossesQuest));

		// Save caravan node
		writer.Write(_caravan != null);
		if(_caravan != null)
		{
			writer.Write(_caravan.transform.position.x);
			writer.Write(_caravan.transform.position.y);
		}
	}

	public override void LoadConnections(BinaryReader reader)
	{
		SaveLoadManager.Log("World.LoadConnections");

		for(int i = 0; i < WorldAreas.Length; i++)
			WorldAreas[i].LoadConnections(reader);

		// Neighbours are rebuilt from the grid filled in LoadObjects, which must run before this.
		SetAreaNeighbors();

		for(int i = 0; i < WorldAreas.Length; i++)
		{
			WorldAreas[i].ConnectBorderPath(Direction.East);
			WorldAreas[i].ConnectBorderPath(Direction.South);
		}

		ConnectStationsQuest = GameManager.Instance.QuestManager.GetQuestAt(reader.ReadByte());
		VisitAllWorldsQuest = GameManager.Instance.QuestManager.GetQuestAt(reader.ReadByte()) as ChecklistQuest;
		KillAllBossesQuest = GameManager.Instance.QuestManager.GetQuestAt(reader.ReadByte()) as KillAllBossesQuest;


		// Load caravan
		bool caravanCreated = reader.ReadBoolean();
		if(caravanCreated)
			_caravan = GetNode(new Vector2(reader.ReadSingle(), reader.ReadSingle()));
	}

	#endregion
}
