using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class WorldArea : MonoBehaviour {
    public int WorldWidth = 10;
    public int WorldHeight = 10;
    // Town count starts at 4
    [SerializeField]
    protected int _townCount = 4;

    // Raised when a discovered state changes (currently only when discovered)
    public event Action<WorldArea> Discovered;

    private Node[,] _map;

    // Set once the area has been loaded from a save, so it is not generated again
    private bool _generated;

    // Used only in generation
    private GameObject _backgroundFillPrefab;

    // Empty spots on map (used in procedural generation)
    protected List<Coords> _emptyCoords;

    // Does the area have a doom tower, if not has a totem
    protected bool _hasDoomTower;

    // Do we need to generate lairs?
    protected bool _hasLairs = true;

    public Action MoveCharactersComplete;
    public Action<Node> NodePlaced;
    int _movingCount;

    public Vector2 Center {
        get {
            return new Vector2(-0.5f, -0.5f) + (Vector2)transform.position;
        }
    }

    public AudioClip ThemeMusic;

    #region Accessors

    // The towns in the area
    public List<Town> Towns {
        get;
        set;
    }

    // The characters who are in the area
    public List<Character> Characters {
        get;
        private set;
    }

    // The skin for the WorldArea
    public WorldAreaSkin Skin {
        get;
        private set;
    }

    // The skin for the WorldArea's border
    public WorldAreaBorder Border {
        get;
        private set;
    }

    // The adjacent worlds
    public WorldArea[] Neighbors {
        get;
        private set;
    }

    // Clouds are what conceal the WorldArea until it has been discovered or 'Opened'
    public Clouds Clouds {
        get;
        private set;
    }

    public int Difficulty {
        get;
        set;
    }

    private bool _isDiscovered = false;

    // Max number of fodder
    public int MaxFodder {
        get;
        private set;
    }

    // Current number of fodders
    public int FodderCount {
        get;
        set;
    }

    // The quests associated with this area
    public List<Quest> Quests {
        get;
        private set;
    }

    // The boss character
    public Character Boss {
        get;
        private set;
    }

    // If this area is discovered or not
    public bool IsDiscovered {
        get {
            return _isDiscovered;
        }
        set {
            if (_isDiscovered != value) {
                _isDiscovered = value;
                if (value && Discovered != null) {
                    Discovered(this);
                }
            }
        }
    }

    /// <summary>
    /// A list of the airships (by the Port) in this area
    /// </summary>
    /// <value>The airships.</value>
    public List<Node> Airships {
        get;
        set;
    }

    public WorldBase HostWorld {
        get;
        private set;
    }

    #endregion

    #region Core Functionality

    /// <summary>
    /// Initialize the non-random variables (prefab loading, sorting)
    /// </summary>
    protected virtual void Awake() {
        _map = new Node[WorldWidth, WorldHeight];
        _backgroundFillPrefab = Resources.Load<GameObject>("Nodes/BackgroundFill");

        Towns = new List<Town>(_townCount);
        Airships = new List<Node>(1);

        Characters = new List<Character>();
        Skin = GetComponent<WorldAreaSkin>();

        // Sorting
        GameObject backgroundHolder;
        Transform backgroundObj = transform.Find("Background");
        if (backgroundObj != null) {
            backgroundHolder = backgroundObj.gameObject;
        } else {
            backgroundHolder = new GameObject("Background");
            backgroundHolder.transform.SetParent(transform);
        }
        for (int y = 0; y < WorldHeight; ++y) {
            for (int x = 0; x < WorldWidth; ++x) {
                GameObject child = GameObject.Instantiate(_backgroundFillPrefab);
                child.GetComponent<SpriteRenderer>().sprite = Skin.BackgroundFill;
                child.transform.position = CoordsToPosition(x, y);
                child.transform.SetParent(backgroundHolder.transform);
            }
        }

        // Isolated since they are separate objects
        Border = GetComponentInChildren<WorldAreaBorder>();

        Neighbors = new WorldArea[4];
        this.Clouds = GetComponentInChildren<Clouds>();

        Quests = new List<Quest>();

        IsDiscovered = false;

        HostWorld = transform.parent.GetComponent<WorldBase>();
    }

    /// <summary>
    /// Procedurally generates the area
    /// </summary>
    public virtual void Generate() {
        if (_generated) {
            // Already been loaded by save
            return;
        }

        MaxFodder = 6;
        if (name == "Island") {
            MaxFodder -= 2;
        } else if (Difficulty <= 1) {
            MaxFodder--;
        }

        _emptyCoords = new List<Coords>((WorldWidth - 2) * (WorldHeight - 2));
        for (int y = 1; y < WorldHeight - 1; ++y) {
            for (int x = 1; x < WorldWidth - 1; ++x) {
                if (_map[x, y] == null) {
                    _emptyCoords.Add(new Coords(x, y));
                }
            }
        }

        // World-specific generation
        if (_hasDoomTower) {
            // Random.Range with ints excludes the upper bound, so the tower lands at 2..6 on each
            // axis. Each side neighbour is then 1..7, inside the interior 1..WorldWidth-2 only
            // while the area is at least 9 wide and high.
            Coords towerCoords = new Coords(UnityEngine.Random.Range(2, 7), UnityEngine.Random.Range(2, 7));
            // The tower's coords are taken out of the empty pool first so no later random
            // placement (lair, ruin, forest, boss, storm) can pick them.
            _emptyCoords.Remove(towerCoords);

            // Create a circle around the doom tower
            foreach (Direction direction in DirectionHelper.SideDirections) {
                Coords coords = towerCoords + direction;
                // Only side cells that are still null get a pot. Cells already holding a node are
                // left alone, so the ring may be partial.
                if (GetNodeAt(coords) == null) {
                    PlaceNode(NodeType.OfferingPot, coords);
                    _emptyCoords.Remove(coords);
                }
            }

            DoomTower tower = PlaceNode(NodeType.DoomTower, towerCoords) as DoomTower;
            Towns.Add(tower);

            tower.Quest = QuestFactory.CreateDoomClock();
            Quests.Add(tower.Quest);

            GameManager.Instance.DoomTower = tower;
        } else {
            List<Coords> initialTowns = new List<Coords> {
                new Coords(1, 1),
                new Coords(5, 1),
                new Coords(5, 5),
                new Coords(1, 5),
            };

            // Create four towns (one in each corner) and clear around them
            for (int i = 0; i < _townCount; ++i) {
                // With the default 10x10 this is Range(0, 4), an offset of 0..3. Added to a corner
                // base of 1 or 5 it gives 1..4 or 5..8, so each town stays in its own quadrant of
                // the interior.
                int randX = UnityEngine.Random.Range(0, (WorldWidth - 2) / 2);
                int randY = UnityEngine.Random.Range(0, (WorldHeight - 2) / 2);
                // initialTowns has only four entries, so _townCount above 4 would index past the
                // list. A count below 4 simply leaves the later corners without a town.
                Coords townCoords = new Coords(randX, randY) + initialTowns[i];
                _emptyCoords.Remove(townCoords);

                Town town = PlaceNode(NodeType.Town, townCoords) as Town;
                Towns.Add(town);

                // Create a cicle around the town of open place locations
                Direction[] dirs = DirectionHelper.SideDirections;
                var openCoords = new List<Coords>();
                for (int j = 0; j < dirs.Length; ++j) {
                    Direction dir = dirs[j];
                    Coords coords = townCoords + dir;
                    if (GetNodeAt(coords) == null) {
                        PlaceNode(NodeType.BuildLocation, coords);
                        openCoords.Add(coords);
                        _emptyCoords.Remove(coords);
                    }
                }
                // If this town has free build locations, place a random building on one of them
                if (openCoords.Count > 0) {
                    // One building type is drawn at random, then one of this town's freshly placed
                    // build locations. PlaceNode then swaps the build location for the building
                    // and keeps it as contents.
                    NodeType[] buildings = new NodeType[] { NodeType.Farm, NodeType.Barracks, NodeType.Observatory,
                        NodeType.Museum, NodeType.District, NodeType.Temple };
                    NodeType randomBuilding = buildings[UnityEngine.Random.Range(0, buildings.Length)];
                    Coords buildingCoords = openCoords[UnityEngine.Random.Range(0, openCoords.Count)];
                    PlaceNode(randomBuilding, buildingCoords);
                }
            }
        }

        // Place empty spaces in any left over coordinates
        for (int y = 1; y < WorldHeight - 1; ++y) {
            for (int x = 1; x < WorldWidth - 1; ++x) {
                if (_map[x, y] == null) {
                    PlaceNode(NodeFactory.CreateNode(NodeType.Empty), x, y);
                }
            }
        }

        // Generate lairs
        if (_hasLairs) {
            // Range(0, Count) throws no error on an empty pool but returns 0, so indexing an empty
            // _emptyCoords throws. Generation relies on the pool still holding at least two coords
            // here.
            Coords coords = _emptyCoords[UnityEngine.Random.Range(0, _emptyCoords.Count)];
            Lair lair = PlaceNode(NodeType.Lair, coords) as Lair;
            _emptyCoords.Remove(coords);

            coords = _emptyCoords[UnityEngine.Random.Range(0, _emptyCoords.Count)];
            Lair connectedLair = PlaceNode(NodeType.Lair, coords) as Lair;
            _emptyCoords.Remove(coords);

            // The two lairs point at each other and share one quest object, so clearing progress
            // is tracked on a single ClearQuest.
            lair.ConnectedLair = connectedLair;
            connectedLair.ConnectedLair = lair;

            ClearQuest quest = QuestFactory.CreateClearLairs(this);
            lair.Quest = quest;
            connectedLair.Quest = quest;
            Quests.Add(quest);
        }
    }

    /// <summary>
    /// Called when a new turn starts to reset the characters
    /// </summary>
    public void TurnStarted() {
        for (int i = 0; i < Characters.Count; ++i) {
            if (Characters[i].Controller != null) {
                Characters[i].Controller.RefreshPossibleMoves(false, true);
            } else {
                Debug.Log("Character" + Characters[i].Name + " has no controller!");
            }
        };
    }

    /// <summary>
    /// Places a node at the specified coordinates
    /// </summary>
    /// <param name="node">The node to place</param>
    /// <param name="coords">The coordinates to place this node</param>
    /// <param name="initialize">if set to <c>true</c> [initialize].</param>
    public void PlaceNode(Node node, Coords coords, bool initialize = true) {
        PlaceNode(node, coords.x, coords.y, initialize);
    }

    /// <summary>
    /// Creates a node on the map
    /// </summary>
    /// <param name="nodeType">The node to place</param>
    /// <param name="coords">The coordinates to place this node</param>
    public Node PlaceNode(NodeType nodeType, Coords coords, bool initialize = true) {
        return PlaceNode(nodeType, coords.x, coords.y, initialize);
    }

    /// <summary>
    /// Creates a node on the map
    /// </summary>
    /// <param name="nodeType">The node to place</param>
    /// <param name="x">The x position on the map</param>
    /// <param name="y">The y position on the map</param>
    public Node PlaceNode(NodeType nodeType, int x, int y, bool initialize = true) {
        PlaceNode(NodeFactory.CreateNode(nodeType), x, y, initialize);
        return GetNodeAt(x, y);
    }

    /// <summary>
    /// Places a node on the map
    /// </summary>
    /// <param name="node">The node to place</param>
    /// <param name="x">The x position on the map</param>
    /// <param name="y">The y position on the map</param>
    /// <param name="initialize"></param>
    public void PlaceNode(Node node, int x, int y, bool initialize = true) {
        // Whatever already sat in the cell is handed to the new node as contents and its
        // GameObject destroyed. This is how a building replaces a build location, and how a loaded
        // node replaces a generated one.
        Node previousNode = _map[x, y];

        _map[x, y] = node;
        node.transform.position = CoordsToPosition(x, y);
        node.transform.SetParent(transform);
        if (node.Renderer != null) {
            // Sorting order in each WorldArea can go from 0 -> 1000
            node.SortingOrder = 1000 * (WorldHeight - y);
        }

        if (previousNode != null) {
            node.AddContents(previousNode);
            Destroy(previousNode.gameObject);
        }

        // The host area is set before Initialize so the node can reach its area while
        // initializing. NodePlaced listeners then see a fully initialized node, unless initialize
        // is false, which loading uses.
        node.HostWorldArea = this;
        if (initialize) {
            // Initialize before calling NodePlaced
            node.Initialize();
        }

        if (NodePlaced != null) {
            NodePlaced(node);
        }
    }

    /// <summary>
    /// Places the instances of a node randomly on the map
    /// </summary>
    /// <returns>The nodes that spawned</returns>
    /// <param name="nodeType">The type of node to spawn</param>
    /// <param name="count">The count of the nodes to spawn</param>
    public List<Node> PlaceNodesRandomly(NodeType nodeType, int count) {
        List<Coords> nearbyBorders = null;

        // For movement-blocking types, the empty cells beside every BorderPath are pulled from the
        // pool for the whole placement. This keeps each border path reachable, and they are put
        // back afterwards.
        if (NodeFactory.BlocksMovement(nodeType)) {
            // Make sure every border path will be accessible by preventing things
            // from spawning nearby
            nearbyBorders = new List<Coords>();

            // For all border paths
            List<Node> allBorders = FindNodes(NodeType.BorderPath);
            for (int i = 0; i < allBorders.Count; ++i) {
                // For all neighbors
                List<Node> neighbors = GetNeighbors(allBorders[i]);
                for (int j = 0; j < neighbors.Count; ++j) {
                    Coords coords = neighbors[j].WorldAreaCoords;

                    // Remove from empty before spawning to prevent any blockage of border paths
                    if (_emptyCoords.Remove(coords)) {
                        nearbyBorders.Add(coords);
                    }
                }
            }
        }

        List<Node> nodes = new List<Node>(count);
        for (int i = 0; i < count; ++i) {
            // Each placement removes its coords by index, so no two nodes from one call share a
            // cell. count must not exceed the pool size, or an empty pool is indexed.
            int randomIndex = UnityEngine.Random.Range(0, _emptyCoords.Count);
            Coords coord = _emptyCoords[randomIndex];

            nodes.Add(PlaceNode(nodeType, coord));
            _emptyCoords.RemoveAt(randomIndex);
        }

        if (nearbyBorders != null) {
            // Re-add the empty spots reserved for border path nearness
            for (int i = 0; i < nearbyBorders.Count; ++i) {
                _emptyCoords.Add(nearbyBorders[i]);
            }
        }

        return nodes;
    }

    /// <summary>
    /// Places <i>count</i> ruins randomly
    /// </summary>
    protected List<Node> PlaceRuinsRandomly(int count) {
        List<Node> nodes = PlaceNodesRandomly(NodeType.Ruin, count);

        for (int i = 0; i < nodes.Count; ++i) {
            // Ruin quest indices are 1-based in placement order.
            nodes[i].Quest.Index = i + 1;
            Quests.Add(nodes[i].Quest);
        }

        return nodes;
    }

    /// <summary>
    /// Places <i>count</i> forests randomly
    /// </summary>
    protected List<Node> PlaceForestsRandomly(int count) {
        List<Node> nodes = PlaceNodesRandomly(NodeType.Forest, count);

        // We want the forests share a quest instance
        ClearQuest forestsQuest = QuestFactory.CreateClearForests(this);

        for (int i = 0; i < nodes.Count; ++i) {
            nodes[i].Quest = forestsQuest;
        }

        Quests.Add(forestsQuest);

        return nodes;
    }

    #endregion
    #region Node / Character helpers

    /// <summary>
    /// Converts the coords to a position locally
    /// </summary>
    /// <returns>The coords to position.</returns>
    /// <param name="coords">Coords.</param>
    public Vector3 CoordsToPosition(Coords coords) {
        return CoordsToPosition(coords.x, coords.y);
    }

    /// <summary>
    /// Converts the coords to position using the off = width / 2 and adding the transform
    /// </summary>
    /// <returns>The to position.</returns>
    public Vector3 CoordsToPosition(int x, int y) {
        // The grid is centred on the transform. With width 10, x = 0 maps to -5 and x = 9 to +4.
        // The integer division means odd sizes centre to the lower side.
        return new Vector3(x - (WorldWidth / 2), y - (WorldHeight / 2), 0) + transform.position;
    }

    /// <summary>
    /// Converts a world position to a Coords
    /// </summary>
    public Coords PositionToCoords(Vector3 position) {
        // This is the inverse of CoordsToPosition. Rounding snaps positions within half a tile to
        // the nearest cell. The result may be out of range, and GetNodeAt then returns null.
        position -= transform.position;
        return new Coords(
            Mathf.RoundToInt(position.x + (WorldWidth / 2)),
            Mathf.RoundToInt(position.y + (WorldHeight / 2)));
    }

    /// <summary>
    /// Gets the node at the specified position (in the world, not locally)
    /// </summary>
    public Node GetNodeAt(Vector3 position) {
        return GetNodeAt(PositionToCoords(position));
    }

    /// <summary>
    /// Gets the node at the coords
    /// </summary>
    public Node GetNodeAt(Coords coords) {
        return GetNodeAt(coords.x, coords.y);
    }

    /// <summary>
    /// Gets the node at the specified x and y value, if out of range it returns null
    /// </summary>
    public Node GetNodeAt(int x, int y) {
        Node node = null;
        if (InRange(x, y)) {
            node = _map[x, y];
        }
        return node;
    }

    /// <summary>
    /// Finds the nodes that are of Node type T, where T is Node
    /// </summary>
    public List<T> FindNodes<T>() where T : Node {
        List<T> nodes = new List<T>();
        // Iterating a 2D array visits every cell, null cells included. `is` is false for null, so
        // empty cells are skipped.
        foreach (Node node in _map) {
            if (node is T) {
                nodes.Add(node as T);
            }
        }
        return nodes;
    }

    /// <summary>
    /// Finds the nodes of the specified nodeType within this world area
    /// </summary>
    public List<Node> FindNodes(NodeType nodeType) {
        List<Node> nodes = new List<Node>();
        foreach (Node node in _map) {
            if (node != null && node.type == nodeType) {
                nodes.Add(node);
            }
        }
        return nodes;
    }

    /// <summary>
    /// Returns if the coords is in range
    /// </summary>
    public bool InRange(Coords coords) {
        return InRange(coords.x, coords.y);
    }

    /// <summary>
    /// Returns if the coords x and y is in range
    /// </summary>
    public bool InRange(int x, int y) {
        return x >= 0 && x < WorldWidth && y >= 0 && y < WorldHeight;
    }

    /// <summary>
    /// Returns the neighbor nodes of the node, if they don't exist it won't be in the list
    /// </summary>
    /// <returns>The neighbors.</returns>
    /// <param name="node">Node.</param>
    public List<Node> GetNeighbors(Node node) {
        var neighbors = new List<Node>();
        Coords nodeCoords = node.WorldAreaCoords;
        Coords[] sides = Coords.SideCoords;
        for (int i = 0; i < sides.Length; ++i) {
            var neighborCoords = new Coords(nodeCoords.x + sides[i].x, nodeCoords.y + sides[i].y);
            Node n = GetNodeAt(neighborCoords);
            if (n != null) {
                neighbors.Add(n);
            }
        }

        return neighbors;
    }

    #endregion
    #region Character Functions

    /// <summary>
    /// Adds a character to the list of characters (does not add it to the visual map)
    /// </summary>
    public void AddCharacter(Character character, bool initialize = true) {
        // Without a host node, the character's world position picks its cell, and the call
        // reroutes through the x,y overload. That overload adds it to the node first, so the
        // branch below then registers it.
        if (character.HostNode == null) {
            Coords coords = PositionToCoords(character.transform.position);
            AddCharacter(character, coords.x, coords.y, initialize: initialize);
        } else if (!Characters.Contains(character)) {
            Characters.Add(character);
            character.transform.SetParent(transform);
            character.Died += OnCharacterDied;
            // Fodder is counted on every add. On removal it is only decremented when the
            // controller is CharacterControllerAI.
            if (character.IsFodder) {
                FodderCount++;
            }
            if (initialize) {
                character.Initialize();
            }
        }
    }

    public void AddCharacter(Character character, int x, int y, bool moveCharacter = true, bool initialize = true) {
        Node node = GetNodeAt(x, y);
        if (node != null) {
            node.AddCharacter(character, moveCharacter);
            AddCharacter(character, initialize);
        }
    }

    private void OnCharacterDied(Character character) {
        // The character leaves its node before the area list, so it is no longer found on either
        // afterwards.
        character.HostNode.RemoveCharacter(character);
        RemoveCharacter(character);
    }

    /// <summary>
    /// Removes the specified character (does not remove it from the visual map)
    /// </summary>
    public void RemoveCharacter(Character character) {
        int cIndex = Characters.IndexOf(character);
        if (cIndex >= 0) {
            character.Died -= OnCharacterDied;
            if (character.IsFodder) {
                CharacterControllerAI ai = character.Controller as CharacterControllerAI;
                if (ai != null) {
                    FodderCount--;
                }
            }
            Characters.RemoveAt(cIndex);
        }
    }

    public void MoveCharacters() {
        int count = Characters.Count;
        // The count is fixed before any move starts. Completion fires once all of these have
        // reported back, or at once when there are none.
        _movingCount = count;
        if (count > 0) {
            for (int i = 0; i < count; ++i) {
                Characters[i].MoveComplete += OnCharacterMoveComplete;
                Characters[i].Move();
            }
        } else {
            if (MoveCharactersComplete != null) {
                MoveCharactersComplete();
            }
        }
    }

    void OnCharacterMoveComplete(Character character) {
        // The handler unsubscribes itself, so a later MoveCharacters adds exactly one subscription
        // per character.
        character.MoveComplete -= OnCharacterMoveComplete;
        _movingCount--;
        if (_movingCount == 0 && MoveCharactersComplete != null) {
            MoveCharactersComplete();
        }
    }

    public Character CreateBoss() {
        Boss = GameObject.Instantiate(Skin.BossPrefab).GetComponent<Character>();
        return Boss;
    }

    /// <summary>
    /// Creates the boss and spawns it in the WorldArea
    /// </summary>
    public void SpawnBoss() {
        if (Boss == null || Boss.Dead) {
            Boss = CreateBoss();

            // The boss coords are chosen but not removed from _emptyCoords, so a later storm or
            // placement can pick the same cell.
            int spawnRand = UnityEngine.Random.Range(0, _emptyCoords.Count);
            Coords bossCoords = _emptyCoords[spawnRand];

            int count = 0;

            // Random trait count by difficulty: 0 at 1 or below, 1 at 2, and 2 from 3 upward.
            if (Difficulty <= 1) {
                count = 0;
            } else if (Difficulty == 2) {
                count = 1;
            } else {
                count = 2;
            }

            Equipment trait = null;
            // Vampire boss spawnage
            if (this is SwampWorldArea) {
                trait = LootFactory.Create(EquipmentType.Vampire);
                Boss.ReceiveLoot(trait);
                // In the swamp the vampire trait takes one of the random slots. At difficulty 1 or
                // below count becomes -1 and the loop below adds none.
                count--;
            }

            for (int i = 0; i < count; ++i) {
                trait = null;

                // The trait level is 0 or 1 normally. A 1-in-15 roll, or difficulty 3 and above,
                // raises it to 2 or 3.
                int level = UnityEngine.Random.Range(0, 2);
                if (UnityEngine.Random.Range(0, 15) == 1 || Difficulty >= 3) {
                    level = UnityEngine.Random.Range(2, 4);
                }
                trait = LootFactory.RandomTrait(LootCategory.Combat, level, level);

                Boss.ReceiveLoot(trait);
            }

            AddCharacter(Boss, bossCoords.x, bossCoords.y);
        }
    }

    public void SpawnThunderstormsRandomly(int count) {
        for (int i = 0; i < count; ++i) {
            Character thunderstorm = CharacterFactory.CreateThunderstorm();
            // Storm cells are not removed from the pool, so several storms may share a cell.
            int randIndex = UnityEngine.Random.Range(0, _emptyCoords.Count);
            Coords spawnCoords = _emptyCoords[randIndex];
            AddCharacter(thunderstorm, spawnCoords.x, spawnCoords.y);
        }
    }

    /// <summary>
    /// Open the specified node at the coordinates and sets it active
    /// </summary>
    /// <param name="coords">Coords.</param>
    public void Open(Coords coords) {
        if (InRange(coords)) {
            var node = _map[coords.x, coords.y];
            // InRange does not check for null. Opening a cell still empty on the border ring needs
            // a node there.
            node.SetActive(true);
            node.OnDiscovered();


            this.Clouds.SetOpen(coords, true);
        }
    }

    /// <summary>
    /// Open all the nodes neighbors (in a 3x3 radius) and sets them active
    /// </summary>
    /// <param name="coords">Coords.</param>
    public void OpenNeighbors(Coords coords) {
        // This covers the 3x3 block centred on coords, the centre included. Cells outside the area
        // are skipped by Open's range check.
        for (int j = -1; j <= 1; ++j) {
            for (int k = -1; k <= 1; ++k) {
                // Open their neighbors (3x3)
                Coords newCoords = coords + new Coords(k, j);
                Open(newCoords);
            }
        }
    }

    /// <summary>
    /// Closes all Nodes in this WorldArea
    /// </summary>
    public void CloseAll() {
        for (int y = 0; y < WorldHeight; ++y) {
            for (int x = 0; x < WorldWidth; ++x) {
                if (_map[x, y] != null) {
                    _map[x, y].SetActive(false);
                }

                // The cloud is closed for every cell, including ones with no node.
                this.Clouds.SetOpen(new Coords(x, y), false);
            }
        }
    }

    /// <summary>
    /// Opens all Nodes in this WorldArea
    /// </summary>
    public void OpenAll() {
        for (int y = 0; y < WorldHeight; ++y) {
            for (int x = 0; x < WorldWidth; ++x) {
                Open(new Coords(x, y));
            }
        }
    }

    public void OnNewGenerationStarted() {
        foreach (Node node in _map) {
            if (node != null) {
                node.OnNewGenerationStarted();
            }
        }

        // Reveal any undiscovered cities
        RevealTowns();
    }

    /// <summary>
    /// Call when the world is discovered
    /// </summary>
    public virtual void OnDiscovered() {
        Debug.Log("world is discovered!");
        IsDiscovered = true;
        // Various discovery events
        for (int i = 0; i < Quests.Count; ++i) {
            // On discovery only kill, build and hidden-cave quests become discovered. Other quest
            // types keep their own state.
            if (Quests[i] is KillQuest || Quests[i] is BuildQuest
               || Quests[i].Type == QuestType.HiddenCave) {
                Quests[i].Discovered = true;
            }
        }
        RevealTowns();
    }

    public void RevealTowns(bool bypass = false) {
        // The && binds tighter than ||, so bypass alone is enough. Otherwise the player must be in
        // this area and carry a Guide.
        if (GameManager.Instance.Player != null && GameManager.Instance.Player.HostWorldArea == this
           && GameManager.Instance.Player.HasEquipment(EquipmentType.Guide) || bypass) {
            for (int i = 0; i < Towns.Count; ++i) {
                // The Unity bool conversion treats destroyed towns as false, so towns removed
                // since generation are skipped.
                if (Towns[i]) {
                    Open(Towns[i].WorldAreaCoords);
                }
            }
        }
    }

    public void SaveObjects(BinaryWriter writer) {
        // The save layout is position, difficulty, max fodder, then per cell (rows by y, then x)
        // an active flag, a type byte and node data, then the border and the discovered flag.
        // LoadObjects must read in exactly this order.
        writer.Write(transform.position.x);
        writer.Write(transform.position.y);
        // Difficulty and MaxFodder are stored as bytes, so values outside 0..255 wrap on reload.
        writer.Write((byte)Difficulty);
        writer.Write((byte)MaxFodder);

        for (int y = 0; y < WorldHeight; ++y) {
            for (int x = 0; x < WorldWidth; ++x) {
                // The cell is dereferenced before the null check below, so every cell must hold a
                // node by save time.
                writer.Write(_map[x, y].gameObject.activeSelf);
                NodeType nodeType = NodeType.Empty;
                if (_map[x, y] != null) {
                    nodeType = _map[x, y].type;
                }
                writer.Write((byte)nodeType);
                _map[x, y].SaveObjects(writer);
            }
        }
        Border.Save(writer);
        writer.Write(_isDiscovered);
    }

    public void LoadObjects(BinaryReader reader) {
        SaveLoadManager.Log("WorldArea.LoadObjects(): " + name);

        float posX = reader.ReadSingle();
        float posY = reader.ReadSingle();
        // localPosition is set here, while the save wrote the world position. The two match only
        // while the parent sits at the origin.
        transform.localPosition = new Vector2(posX, posY);

        Difficulty = reader.ReadByte();
        MaxFodder = reader.ReadByte();
        // i is the row (y) and j the column (x), matching the save's y-then-x order.
        for (int i = 0; i < WorldHeight; ++i) {
            for (int j = 0; j < WorldWidth; ++j) {
                bool active = reader.ReadBoolean();
                NodeType nodeType = (NodeType)reader.ReadByte();

                SaveLoadManager.Log("(" + j + ", " + i + "): " + nodeType);

                // A load places nodes without Initialize; node.LoadObjects restores state instead.
                // Any node generated earlier is absorbed as contents and destroyed by PlaceNode.
                Node node = PlaceNode(nodeType, j, i, false);
                node.LoadObjects(reader);
                if (node is Town) {
                    Towns.Add((Town)node);
                }
                // An active cell reopens its cloud. An inactive one is hidden again, and its cloud
                // stays as it was.
                if (active) {
                    this.Clouds.SetOpen(node.WorldAreaCoords, true);
                } else {
                    node.gameObject.SetActive(false);
                }
            }
        }
        Border.Load(reader);

        // The backing field is written directly, so loading a discovered area does not raise
        // Discovered.
        _isDiscovered = reader.ReadBoolean();

        // Re-initialize empty coordiantes
        if (_emptyCoords == null) {
            _emptyCoords = new List<Coords>();
        }
        _emptyCoords.Clear();
        for (int y = 0; y < WorldHeight; ++y) {
            for (int x = 0; x < WorldWidth; ++x) {
                // After a load the pool includes the border ring and every Empty cell, which
                // differs from the interior-only pool that generation builds.
                if (_map[x, y] == null || _map[x, y].type == NodeType.Empty) {
                    _emptyCoords.Add(new Coords(x, y));
                }
            }
        }

        // This flag makes a later Generate call return at once, so the loaded map is not
        // overwritten.
        _generated = true;
    }

    /// <summary>
    /// Save all information dependant on other objects
    /// </summary>
    public void SaveConnections(BinaryWriter writer) {
        // Connections are saved in a second pass, after every area's objects, so references
        // resolve against nodes that already exist.
        for (int y = 0; y < WorldHeight; ++y) {
            for (int x = 0; x < WorldWidth; ++x) {
                _map[x, y].SaveConnections(writer);
            }
        }

        writer.Write(Boss != null);
        if (Boss != null) {
            writer.Write(Boss.transform.position.x);
            writer.Write(Boss.transform.position.y);
            // The boss is stored by its world position and its index among its node's characters.
            // The index is a byte, so it holds at most 255.
            writer.Write((byte)Boss.HostNode.Characters.IndexOf(Boss));
        }

        // The quest count is a byte, so more than 255 quests would wrap.
        byte questCount = (byte)Quests.Count;
        writer.Write(questCount);
        for (int i = 0; i < questCount; ++i) {
            writer.Write(GameManager.Instance.QuestManager.GetQuestIndex(Quests[i]));
        }
    }

    public virtual void LoadConnections(BinaryReader reader) {
        SaveLoadManager.Log("WorldArea.LoadConnections(): " + name);

        for (int y = 0; y < WorldHeight; ++y) {
            for (int x = 0; x < WorldWidth; ++x) {
                _map[x, y].LoadConnections(reader);
            }
        }

        bool hasBoss = reader.ReadBoolean();
        if (hasBoss) {
            Vector2 bossPos = new Vector2(reader.ReadSingle(), reader.ReadSingle());
            // The boss is looked up through the whole world, not this area, by its saved world
            // position.
            Node node = GameManager.Instance.World.GetNode(bossPos);
            Boss = node.Characters[reader.ReadByte()];
        }

        byte questCount = reader.ReadByte();
        for (int i = 0; i < questCount; ++i) {
            Quests.Add(GameManager.Instance.QuestManager.GetQuestAt(reader.ReadByte()));
        }

        Airships = FindNodes(NodeType.Airship1);
    }

    /// <summary>
    /// Connects the BorderPath in the given direction
    /// </summary>
    /// <param name="direction">The direction of the neighbor world</param>
    public void ConnectBorderPath(Direction direction) {
        // Directions are taken as 1-based: value 1 maps to Neighbors[0]. The four directions fill
        // indices 0..3.
        WorldArea neighbor = Neighbors[(int)direction - 1];

        if (neighbor != null) {
            BorderPath nodeA = null;
            Coords coordsB = new Coords();
            switch (direction) {
            case Direction.West:
                for (int y = 0; y < WorldHeight; ++y) {
                    nodeA = _map[0, y] as BorderPath;
                    if (nodeA != null) {
                        // The West edge pairs row y with the neighbour's last column. The other
                        // cases mirror this on their own edge. Only the first BorderPath found on
                        // the edge is linked.
                        coordsB = new Coords(neighbor.WorldWidth - 1, y);
                        break;
                    }
                }
            break;
            case Direction.North:
                for (int x = 0; x < WorldWidth; ++x) {
                    nodeA = _map[x, WorldHeight - 1] as BorderPath;
                    if (nodeA != null) {
                        coordsB = new Coords(x, 0);
                        break;
                    }
                }
            break;
            case Direction.East:
                for (int y = 0; y < WorldHeight; ++y) {
                    nodeA = _map[WorldWidth - 1, y] as BorderPath;
                    if (nodeA != null) {
                        coordsB = new Coords(0, y);
                        break;
                    }
                }
            break;
            case Direction.South:
                for (int x = 0; x < WorldWidth; ++x) {
                    nodeA = _map[x, 0] as BorderPath;
                    if (nodeA != null) {
                        coordsB = new Coords(x, neighbor.WorldHeight - 1);
                        break;
                    }
                }
            break;
            }

            // If this edge has no BorderPath, coordsB stays at the default and nodeA is null. A
            // BorderPath at the neighbour's default cell would then dereference nodeA.
            BorderPath nodeB = neighbor.GetNodeAt(coordsB) as BorderPath;
            if (nodeB != null) {
                // The link is made both ways, so calling this from either area gives the same
                // pair.
                nodeA.Destination = nodeB;
                nodeB.Destination = nodeA;
            }
        }
    }

    #endregion
}
