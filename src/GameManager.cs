using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's start and hub. It sits on the root prefab, finds the world and the views among its
/// children, creates the player, starts a new game or continues the save of the slot, and runs the
/// turns: queued actions, the player's choice, every character's move, the player's node (combat,
/// then its action), the year. The game ends when the bloodline ends.
/// </summary>
public class GameManager : MonoBehaviour
{
    public enum GameState
    {
        Starting,
        TurnStarting,
        TurnStarted,
        TurnRunning,
        GameOver
    }

    public enum MusicChangeType
    {
        Theme,
        Combat,
        CombatBossBattle,
        NewGeneration
    }

    public enum Fade
    {
        In,
        Out
    }

    /// <summary>
    /// Which prefab a saved character is made from again.
    /// </summary>
    enum CharacterKind : byte
    {
        Player,
        Hero,
        Boss,
        Fodder,
        Robot,
        Thunderstorm
    }

    /// <summary>
    /// A child grows up to lead the family in this many years; a new hero starts at this age.
    /// </summary>
    const int GENERATION_YEARS = 16;

    private List<KeyValuePair<int, IActionable>> _actions = new List<KeyValuePair<int, IActionable>>();
    private bool _actionsRunning;
    private IActionable _currentAction;
    private bool _currentActionComplete;
    private bool _charactersMoved;
    private Character _movingCharacter;
    private bool _generationAdvanced;
    private int _totalKills;
    private int _totalBuilt;
    private TechTreeWindow _techTreeWindow;
    private GameOverMenu _gameOverMenu;
    private AudioSource _musicSource;
    private MusicChangeType _musicType;
    private List<Character> _savedCharacters = new List<Character>();

    /// <summary>
    /// Not cleared when the manager is destroyed: the scene's nodes are destroyed after it (it sits
    /// on the root) and unsubscribe from it in their OnDestroy. The next manager's Awake replaces it.
    /// </summary>
    public static GameManager Instance { get; private set; }

    public event Action<int> YearChanged;

    /// <summary>
    /// Raised when a move of the player is refused by ForcedPlayerTarget or TutorialBusy.
    /// </summary>
    public event Action PlayerMoveDisallowed;

    public Player Player { get; private set; }
    public WorldBase World { get; private set; }
    public QuestManager QuestManager { get; private set; }
    public EventView EventView { get; private set; }
    public CameraController CameraController { get; private set; }
    public CalloutHost HudCalloutHost { get; private set; }
    public CalloutHost WorldCalloutHost { get; private set; }
    public Sidebar Sidebar { get; private set; }
    public BuildBar BuildBar { get; private set; }
    public GameObject ActionBar { get; private set; }
    public FamePanel FamePanel { get; private set; }
    public Toaster Toaster { get; private set; }
    public ScreenFader ScreenFader { get; private set; }
    public SpecialEventManager SpecialEventManager { get; private set; }
    public DoomTower DoomTower { get; set; }

    public int CurrentYear { get; private set; }
    public int CurrentGeneration { get; set; }
    public GameState State { get; private set; }

    /// <summary>
    /// While set, the player may only move to this node; the tutorials use it.
    /// </summary>
    public Node ForcedPlayerTarget { get; set; }

    /// <summary>
    /// While true the tutorial holds control and the player cannot move.
    /// </summary>
    public bool TutorialBusy { get; set; }

    #region Unity Functions

    void Awake()
    {
        Instance = this;
        State = GameState.Starting;
        QuestManager = new QuestManager();

        World = GetComponentInChildren<WorldBase>(true);
        EventView = GetComponentInChildren<EventView>(true);
        CameraController = GetComponentInChildren<CameraController>(true);
        Sidebar = GetComponentInChildren<Sidebar>(true);
        BuildBar = GetComponentInChildren<BuildBar>(true);
        FamePanel = GetComponentInChildren<FamePanel>(true);
        Toaster = GetComponentInChildren<Toaster>(true);
        ScreenFader = GetComponentInChildren<ScreenFader>(true);
        SpecialEventManager = GetComponentInChildren<SpecialEventManager>(true);
        _techTreeWindow = GetComponentInChildren<TechTreeWindow>(true);
        _gameOverMenu = GetComponentInChildren<GameOverMenu>(true);
        _musicSource = GetComponent<AudioSource>();

        // The two callout hosts are told apart by their object names.
        CalloutHost[] calloutHosts = GetComponentsInChildren<CalloutHost>(true);
        for (int i = 0; i < calloutHosts.Length; i++)
        {
            if (calloutHosts[i].name.StartsWith("Hud"))
            {
                HudCalloutHost = calloutHosts[i];
            }
            else if (calloutHosts[i].name.StartsWith("World"))
            {
                WorldCalloutHost = calloutHosts[i];
            }
        }

        // The fame panel sits on the HUD, whose child "ActionBar" is the action bar.
        if (FamePanel != null && FamePanel.transform.parent.Find("ActionBar") != null)
        {
            ActionBar = FamePanel.transform.parent.Find("ActionBar").gameObject;
        }

        // The player exists before any node or view wakes up, since they keep a reference to it.
        Player = Instantiate(Resources.Load<GameObject>("Player")).GetComponent<Player>();
    }

    void Start()
    {
        EventView.ActiveChanged += OnEventViewActiveChanged;
        World.MoveCharactersComplete += OnMoveCharactersComplete;
        for (int i = 0; i < World.WorldAreas.Length; i++)
        {
            World.WorldAreas[i].NodePlaced += OnNodePlaced;
        }
        CombatEvent combatEvent = EventView.GetEvent(EventType.Combat) as CombatEvent;
        if (combatEvent != null)
        {
            combatEvent.EnemyKilled += OnEnemyKilled;
        }
        (Player.Controller as CharacterControllerHuman).TargetNodeChanged += OnPlayerTargetNodeChanged;
        if (ActionBar != null)
        {
            // The action bar's first button enters the node the player stands on.
            ActionBar.GetComponentInChildren<Button>(true).onClick.AddListener(OnEnterClicked);
        }

        // The tutorial always starts fresh and is never saved.
        if (GameControl.Instance.Tutorial || !SaveLoadManager.LoadGame(GameControl.Instance.SaveSlotIndex))
        {
            StartNewGame();
        }

        RevealAroundPlayer();
        ChangeMusicToTheme(MusicChangeType.Theme);

        if (FamePanel != null)
        {
            DataBinding.SetSourceInChildren(FamePanel.transform.parent, Player);
        }
        DataBinding.SetSourceInChildren(Sidebar.transform, Player);
        Player.ReportPropertyValues();

        SaveGame();
        StartTurn();
    }

    #endregion

    #region Game Start

    void StartNewGame()
    {
        CurrentYear = 0;
        CurrentGeneration = 0;

        Player.Reset();
        // Born first, so the look is picked for a grown hero.
        Player.Life.BirthYear = CurrentYear - GENERATION_YEARS;
        CharacterFactory.RandomizeCharacter(Player, CharacterType.All);

        World.Generate();

        // A world may place the player itself (the tutorial's does, and starts its lessons);
        // otherwise the first generation starts and the hero is put in a home town.
        if (Player.HostNode == null)
        {
            World.OnNewGenerationStarted();
            MoveTravellers();
            World.CloseAll();
            PlacePlayerInHomeTown();
        }
        Player.HostWorldArea.OnDiscovered();
    }

    /// <summary>
    /// The home town is a town of the forest area, or of the easiest area when there is none.
    /// </summary>
    void PlacePlayerInHomeTown()
    {
        WorldArea startArea = World.WorldAreas[0];
        for (int i = 1; i < World.WorldAreas.Length; i++)
        {
            if (!(startArea is ForestWorldArea)
                && (World.WorldAreas[i] is ForestWorldArea || World.WorldAreas[i].Difficulty < startArea.Difficulty))
            {
                startArea = World.WorldAreas[i];
            }
        }

        List<Town> towns = new List<Town>();
        for (int i = 0; i < startArea.Towns.Count; i++)
        {
            if (startArea.Towns[i] != null && !(startArea.Towns[i] is DoomTower))
            {
                towns.Add(startArea.Towns[i]);
            }
        }

        Town homeTown = towns[UnityEngine.Random.Range(0, towns.Count)];
        Player.HomeTown = homeTown;
        homeTown.Owner = Player;
        startArea.AddCharacter(Player, homeTown.WorldAreaCoords.x, homeTown.WorldAreaCoords.y);
    }

    #endregion

    #region Turns

    /// <summary>
    /// Runs the actions queued since the last turn (year-change events, the tutorial), then lets
    /// every character choose its move and waits for the player's.
    /// </summary>
    void StartTurn()
    {
        StartCoroutine(DoStartTurn());
    }

    IEnumerator DoStartTurn()
    {
        State = GameState.TurnStarting;

        yield return StartCoroutine(RunActions());

        if (Player.Dead)
        {
            EndGame();
            yield break;
        }

        World.TurnStarted();
        State = GameState.TurnStarted;
    }

    void OnPlayerTargetNodeChanged(Node target)
    {
        CharacterController controller = Player.Controller;

        bool ready = target != null && State == GameState.TurnStarted && !_actionsRunning && !EventView.Active
            && !MessageBox.IsShowing;
        bool forbidden = TutorialBusy || (ForcedPlayerTarget != null && ForcedPlayerTarget != target);

        if (ready && !forbidden)
        {
            StartCoroutine(DoTurn());
        }
        else
        {
            controller.TargetNode = null;
            if (ready && PlayerMoveDisallowed != null)
            {
                PlayerMoveDisallowed();
            }
        }
    }

    /// <summary>
    /// Entering takes no turn: a town or shop opens its event, a lair or station carries the player
    /// to its partner.
    /// </summary>
    void OnEnterClicked()
    {
        Node node = Player.HostNode;
        if (node != null && node.Enterable && State == GameState.TurnStarted && !_actionsRunning && !EventView.Active
            && !MessageBox.IsShowing)
        {
            node.PlayerEnters();
            RevealAroundPlayer();
            ChangeMusicToTheme(MusicChangeType.Theme);
        }
    }

    /// <summary>
    /// Every character moves at once, the player to its chosen node. There the player fights the
    /// first enemy, and if it neither died nor fled, the node plays its action. Then the year
    /// passes and the game is saved.
    /// </summary>
    IEnumerator DoTurn()
    {
        State = GameState.TurnRunning;

        _charactersMoved = false;
        World.MoveCharacters();
        while (!_charactersMoved)
        {
            yield return null;
        }
        RevealAroundPlayer();

        // Targets are set to where everyone stands, so a changed target afterwards means the
        // combat told that character to flee.
        Node node = Player.HostNode;
        Player.Controller.TargetNode = node;
        Character enemy = Player.Dead ? null : FindEnemy(node);
        if (enemy != null)
        {
            if (enemy.Controller != null)
            {
                enemy.Controller.TargetNode = enemy.HostNode;
            }

            yield return StartCoroutine(PlayEvent(EventType.Combat, enemy));

            // Whoever lost and lives has been told to flee by the combat and runs off now.
            yield return StartCoroutine(Flee(enemy));
            yield return StartCoroutine(Flee(Player));
        }

        if (!Player.Dead && Player.HostNode == node)
        {
            yield return StartCoroutine(PickUpLoot(node));
        }

        if (!Player.Dead && Player.HostNode == node && node.HasAction())
        {
            yield return StartCoroutine(RunAction(node));
            RevealAroundPlayer();
        }

        // Rewards still flying to the HUD (a completed quest's fame) land before the save.
        while (HudCalloutHost.Giving)
        {
            yield return null;
        }
        EndTurn();
    }

    void EndTurn()
    {
        SetYear(CurrentYear + 1);
        ChangeMusicToTheme(MusicChangeType.Theme);

        if (Player.Dead)
        {
            EndGame();
        }
        else
        {
            SaveGame();
            StartTurn();
        }
    }

    void SetYear(int year)
    {
        CurrentYear = year;
        Debug.Log("Year " + CurrentYear + ", generation " + CurrentGeneration);
        if (YearChanged != null)
        {
            YearChanged(CurrentYear);
        }
    }

    /// <summary>
    /// Heroes (town owners) are not fought; monsters, bosses and storms are.
    /// </summary>
    Character FindEnemy(Node node)
    {
        for (int i = 0; i < node.Characters.Count; i++)
        {
            Character character = node.Characters[i];
            if (character != null && !(character is Hero) && !character.Dead)
            {
                return character;
            }
        }
        return null;
    }

    /// <summary>
    /// The player takes the loot lying on its node (a town's tribute, a producer's loot), each but
    /// the items it has no free hand for.
    /// </summary>
    IEnumerator PickUpLoot(Node node)
    {
        List<LootHost> hosts = new List<LootHost>(node.LootHosts);
        for (int i = 0; i < hosts.Count; i++)
        {
            if (hosts[i] != null && hosts[i].Loot != null && Player.GetAvailableLootIndex(hosts[i].Loot) >= 0)
            {
                yield return HudCalloutHost.GiveToPlayer(hosts[i].Loot, hosts[i].transform);
            }
        }
    }

    IEnumerator Flee(Character character)
    {
        if (character != null && !character.Dead && character.Controller != null
            && character.Controller.TargetNode != null && character.Controller.TargetNode != character.HostNode)
        {
            yield return StartCoroutine(MoveCharacter(character));
            if (character == Player)
            {
                RevealAroundPlayer();
            }
        }
    }

    IEnumerator MoveCharacter(Character character)
    {
        _movingCharacter = character;
        character.MoveComplete += OnCharacterMoveComplete;
        character.Move();
        while (_movingCharacter != null)
        {
            yield return null;
        }
    }

    void OnCharacterMoveComplete(Character character)
    {
        character.MoveComplete -= OnCharacterMoveComplete;
        _movingCharacter = null;
    }

    void OnMoveCharactersComplete()
    {
        _charactersMoved = true;
    }

    IEnumerator PlayEvent(EventType type, IActionable source)
    {
        EventView.StartEvent(type, source);
        while (EventView.Active)
        {
            yield return null;
        }
    }

    void RevealAroundPlayer()
    {
        if (Player.HostWorldArea != null)
        {
            Player.HostWorldArea.OpenNeighbors(Player.WorldAreaCoords);
            CameraController.TargetPosition = Player.transform.position;
        }
    }

    /// <summary>
    /// Events the player opens from the action bar (a town, a shop) end here. A generation that
    /// advanced inside one is saved and starts a fresh turn.
    /// </summary>
    void OnEventViewActiveChanged(bool active)
    {
        if (!active)
        {
            ChangeMusicToTheme(MusicChangeType.Theme);

            if (State == GameState.TurnStarted)
            {
                if (Player.Dead)
                {
                    EndGame();
                }
                else if (_generationAdvanced)
                {
                    _generationAdvanced = false;
                    SaveGame();
                    StartTurn();
                }
                else if (_actions.Count > 0 && !_actionsRunning)
                {
                    StartCoroutine(RunActions());
                }
            }
        }
    }

    #endregion

    #region Actions

    /// <summary>
    /// Queues an action to run at the start of the next turn, higher priority first and in order of
    /// adding within a priority. While the player is choosing a move and no event shows, it runs at
    /// once; an action queued during an event runs when the event ends.
    /// </summary>
    public void AddAction(IActionable action, int priority = 0)
    {
        for (int i = 0; i < _actions.Count; i++)
        {
            if (_actions[i].Value == action)
            {
                return;
            }
        }

        int index = 0;
        while (index < _actions.Count && _actions[index].Key >= priority)
        {
            index++;
        }
        _actions.Insert(index, new KeyValuePair<int, IActionable>(priority, action));

        if (State == GameState.TurnStarted && !_actionsRunning && !EventView.Active)
        {
            StartCoroutine(RunActions());
        }
    }

    IEnumerator RunActions()
    {
        _actionsRunning = true;
        while (_actions.Count > 0)
        {
            IActionable action = _actions[0].Value;
            _actions.RemoveAt(0);

            // A node destroyed since it queued its action is skipped.
            UnityEngine.Object actionObject = action as UnityEngine.Object;
            if (!ReferenceEquals(actionObject, null) && actionObject == null)
            {
                continue;
            }
            yield return StartCoroutine(RunAction(action));
        }
        _actionsRunning = false;
    }

    IEnumerator RunAction(IActionable action)
    {
        _currentAction = action;
        _currentActionComplete = false;
        action.ActionComplete += OnActionComplete;
        action.DoAction();
        while (!_currentActionComplete)
        {
            yield return null;
        }
        _currentAction = null;
    }

    void OnActionComplete(IActionable action)
    {
        action.ActionComplete -= OnActionComplete;
        if (action == _currentAction)
        {
            _currentActionComplete = true;
        }
    }

    #endregion

    #region Input

    /// <summary>
    /// A tap on a node the player can step to (its own node to stay) chooses it as the move.
    /// </summary>
    public void OnNodeClicked(Node node)
    {
        CharacterControllerHuman controller = Player.Controller as CharacterControllerHuman;
        if (node != null && node.HostWorldArea == Player.HostWorldArea && controller.CanMoveToCoords(node.WorldAreaCoords))
        {
            controller.SetTargetCoords(node.WorldAreaCoords);
        }
    }

    public void ClosePanels()
    {
        if (BuildBar != null)
        {
            BuildBar.SlidingPanel.Open = false;
        }
        if (_techTreeWindow != null)
        {
            _techTreeWindow.gameObject.SetActive(false);
        }
    }

    public TechTreeWindow GetTechTreeWindow()
    {
        return _techTreeWindow;
    }

    #endregion

    #region Generations

    /// <summary>
    /// Called by the town event once the new hero is born: the world moves on to the next
    /// generation and the child grows up.
    /// </summary>
    public void AdvanceGeneration()
    {
        CurrentGeneration++;
        // The years pass first, so what the new generation brings (mates, loot) starts from then.
        SetYear(CurrentYear + GENERATION_YEARS);
        World.OnNewGenerationStarted();
        MoveTravellers();
        _generationAdvanced = true;
    }

    /// <summary>
    /// Each generation the caravan and the pair of airships move to new places; the first time
    /// they are placed. The tutorial's single area has room for neither.
    /// </summary>
    void MoveTravellers()
    {
        World world = World as World;
        if (world != null && !GameControl.Instance.Tutorial)
        {
            world.MoveCaravan();
            world.MoveAirship();
        }
    }

    /// <summary>
    /// The hero died with no heir: the summary is stored, the game itself removed, and the game
    /// over screen shows the summary.
    /// </summary>
    void EndGame()
    {
        State = GameState.GameOver;
        ClosePanels();

        if (!GameControl.Instance.Tutorial)
        {
            SaveLoadManager.SaveGameSaveInfo(GameControl.Instance.SaveSlotIndex, CreateGameSaveInfo());
            SaveLoadManager.DeleteGame(GameControl.Instance.SaveSlotIndex);
        }

        if (_gameOverMenu != null)
        {
            _gameOverMenu.gameObject.SetActive(true);
        }
    }

    void OnEnemyKilled()
    {
        _totalKills++;
    }

    /// <summary>
    /// Counts improvements placed while the game runs, not those of generation or loading.
    /// </summary>
    void OnNodePlaced(Node node)
    {
        if (State != GameState.Starting && node.GetComponent<TownImprovement>() != null && !(node is BuildLocation))
        {
            _totalBuilt++;
        }
    }

    #endregion

    #region Music

    /// <summary>
    /// Theme plays the music of the player's area; the others play Resources/Music/<type>.
    /// </summary>
    public void ChangeMusicToTheme(MusicChangeType type)
    {
        if (_musicSource == null)
        {
            return;
        }

        AudioClip clip = null;
        if (type == MusicChangeType.Theme)
        {
            if (Player.HostWorldArea != null)
            {
                clip = Player.HostWorldArea.ThemeMusic;
            }
        }
        else
        {
            clip = Resources.Load<AudioClip>("Music/" + type);
        }

        if (clip != _musicSource.clip || type != _musicType)
        {
            _musicType = type;
            _musicSource.clip = clip;
            _musicSource.loop = type != MusicChangeType.NewGeneration;
            _musicSource.volume = 1f;
            if (clip != null)
            {
                _musicSource.Play();
            }
            else
            {
                _musicSource.Stop();
            }
        }
    }

    public IEnumerator FadeMusic(float duration, Fade fade)
    {
        if (_musicSource != null)
        {
            float from = _musicSource.volume;
            float to = fade == Fade.In ? 1f : 0f;
            float startTime = Time.time;
            float t = 0f;
            while (t < 1f)
            {
                yield return null;
                t = duration > 0f ? (Time.time - startTime) / duration : 1f;
                _musicSource.volume = Mathf.Lerp(from, to, t);
            }
        }
    }

    #endregion

    #region Save / Load

    void SaveGame()
    {
        if (!GameControl.Instance.Tutorial && State != GameState.GameOver)
        {
            SaveLoadManager.SaveGame(GameControl.Instance.SaveSlotIndex, CreateGameSaveInfo());
        }
    }

    GameSaveInfo CreateGameSaveInfo()
    {
        GameSaveInfo info = new GameSaveInfo();
        info.PlayerRigIndices = Player.Rig.GetIndices();
        info.PlayerRigColors = Player.Rig.GetColors();
        info.TotalYears = CurrentYear;
        info.CurrentGeneration = CurrentGeneration;
        info.TotalFame = Player.Fame;
        info.TotalMoney = Player.Money;
        info.TotalKills = _totalKills;
        info.TotalBuilt = _totalBuilt;
        info.TotalQuests = QuestManager.TotalCompleted;
        return info;
    }

    /// <summary>
    /// Own state, quests and the player's data come before the world, whose nodes may refer to
    /// them. The characters on the map follow the world's nodes.
    /// </summary>
    public void SaveObjects(BinaryWriter writer)
    {
        writer.Write(CurrentYear);
        writer.Write(CurrentGeneration);
        writer.Write(_totalKills);
        writer.Write(_totalBuilt);
        QuestManager.SaveObjects(writer);
        Player.Save(writer);

        World.SaveObjects(writer);

        SaveCharacters(writer);
    }

    public void LoadObjects(BinaryReader reader)
    {
        SaveLoadManager.Log("GameManager.LoadObjects");

        CurrentYear = reader.ReadInt32();
        CurrentGeneration = reader.ReadInt32();
        _totalKills = reader.ReadInt32();
        _totalBuilt = reader.ReadInt32();
        QuestManager.LoadObjects(reader);
        Player.Load(reader);

        World.LoadObjects(reader);

        LoadCharacters(reader);
    }

    public void SaveConnections(BinaryWriter writer)
    {
        World.SaveConnections(writer);

        // The controllers' targets, in the order the characters were saved.
        for (int i = 0; i < _savedCharacters.Count; i++)
        {
            CharacterController controller = _savedCharacters[i].Controller;
            writer.Write(controller != null);
            if (controller != null)
            {
                controller.SaveConnections(writer);
            }
        }

        writer.Write(Player.HomeTown != null);
        if (Player.HomeTown != null)
        {
            writer.Write(Player.HomeTown.transform.position.x);
            writer.Write(Player.HomeTown.transform.position.y);
        }

        foreach (LootProducer tribute in GetTributeProducers())
        {
            tribute.Save(writer);
        }
    }

    public void LoadConnections(BinaryReader reader)
    {
        SaveLoadManager.Log("GameManager.LoadConnections");

        World.LoadConnections(reader);

        for (int i = 0; i < _savedCharacters.Count; i++)
        {
            if (reader.ReadBoolean())
            {
                _savedCharacters[i].Controller.LoadConnections(reader);
            }
        }

        if (reader.ReadBoolean())
        {
            Player.HomeTown = World.GetNode(new Vector2(reader.ReadSingle(), reader.ReadSingle())) as Town;
        }

        QuestManager.LoadConnections();

        foreach (LootProducer tribute in GetTributeProducers())
        {
            tribute.Load(reader);
        }
    }

    /// <summary>
    /// The towns' tribute producers in grid order. Their next tribute years are saved again after
    /// the connections: loading rebuilds each town's type, which restarts its countdown.
    /// </summary>
    List<LootProducer> GetTributeProducers()
    {
        List<LootProducer> producers = new List<LootProducer>();
        for (int i = 0; i < World.WorldAreas.Length; i++)
        {
            WorldArea area = World.WorldAreas[i];
            for (int y = 0; y < area.WorldHeight; y++)
            {
                for (int x = 0; x < area.WorldWidth; x++)
                {
                    if (area.GetNodeAt(x, y) is Town)
                    {
                        producers.Add(area.GetNodeAt(x, y).GetComponent<LootProducer>());
                    }
                }
            }
        }
        return producers;
    }

    /// <summary>
    /// Every character of every area with its node and its index there, since characters are found
    /// again by their index on their node (bosses, lair leaders, town owners).
    /// </summary>
    void SaveCharacters(BinaryWriter writer)
    {
        _savedCharacters.Clear();
        for (int i = 0; i < World.WorldAreas.Length; i++)
        {
            _savedCharacters.AddRange(World.WorldAreas[i].Characters);
        }

        writer.Write((short)_savedCharacters.Count);
        for (int i = 0; i < _savedCharacters.Count; i++)
        {
            Character character = _savedCharacters[i];
            Node node = character.HostNode;
            writer.Write(node.transform.position.x);
            writer.Write(node.transform.position.y);
            writer.Write((byte)node.Characters.IndexOf(character));

            CharacterKind kind = GetCharacterKind(character);
            writer.Write((byte)kind);
            switch (kind)
            {
                case CharacterKind.Player:
                    break;
                case CharacterKind.Hero:
                    ((Hero)character).Save(writer);
                    break;
                case CharacterKind.Boss:
                    writer.Write((byte)World.GetWorldAreaIndex(GetBossArea(character)));
                    SaveCharacter(character, writer);
                    break;
                default:
                    SaveCharacter(character, writer);
                    break;
            }
        }
    }

    /// <summary>
    /// The characters are made again and put on their nodes; then each node's list is put back in
    /// its saved order.
    /// </summary>
    void LoadCharacters(BinaryReader reader)
    {
        _savedCharacters.Clear();
        List<Node> nodes = new List<Node>();
        List<int> indices = new List<int>();

        for (int count = reader.ReadInt16(), i = 0; i < count; i++)
        {
            Node node = World.GetNode(new Vector2(reader.ReadSingle(), reader.ReadSingle()));
            int index = reader.ReadByte();

            Character character = null;
            switch ((CharacterKind)reader.ReadByte())
            {
                case CharacterKind.Player:
                    character = Player;
                    break;
                case CharacterKind.Hero:
                    Hero hero = CharacterFactory.CreateHero(CharacterType.All, false);
                    hero.Load(reader);
                    character = hero;
                    break;
                case CharacterKind.Boss:
                    character = World.WorldAreas[reader.ReadByte()].CreateBoss();
                    LoadCharacter(character, reader);
                    break;
                case CharacterKind.Fodder:
                    character = CharacterFactory.CreateFodder(CharacterType.All);
                    LoadCharacter(character, reader);
                    break;
                case CharacterKind.Robot:
                    character = CharacterFactory.CreateFodder(CharacterType.Robot);
                    LoadCharacter(character, reader);
                    break;
                case CharacterKind.Thunderstorm:
                    character = CharacterFactory.CreateThunderstorm();
                    LoadCharacter(character, reader);
                    break;
            }

            // Loaded characters are not initialized again, so they keep their saved names.
            node.AddCharacter(character, true, false);
            node.HostWorldArea.AddCharacter(character, false);
            _savedCharacters.Add(character);
            nodes.Add(node);
            indices.Add(index);
        }

        // Putting them back by rising index leaves every one at its saved place.
        for (int index = 0; index <= byte.MaxValue; index++)
        {
            for (int i = 0; i < _savedCharacters.Count; i++)
            {
                if (indices[i] == index)
                {
                    nodes[i].Characters.Remove(_savedCharacters[i]);
                    nodes[i].Characters.Insert(Mathf.Min(index, nodes[i].Characters.Count), _savedCharacters[i]);
                }
            }
        }
    }

    CharacterKind GetCharacterKind(Character character)
    {
        if (character == Player)
        {
            return CharacterKind.Player;
        }
        if (character is Hero)
        {
            return CharacterKind.Hero;
        }
        if (character.IsBoss)
        {
            return CharacterKind.Boss;
        }
        if (character.Abilities.NodeDamageValue > 0)
        {
            return CharacterKind.Robot;
        }
        if (character.Life.Immortal)
        {
            return CharacterKind.Thunderstorm;
        }
        return CharacterKind.Fodder;
    }

    WorldArea GetBossArea(Character boss)
    {
        for (int i = 0; i < World.WorldAreas.Length; i++)
        {
            if (World.WorldAreas[i].Boss == boss)
            {
                return World.WorldAreas[i];
            }
        }
        return boss.HostWorldArea;
    }

    /// <summary>
    /// What a monster, boss or storm carries beyond its prefab: stats, life, equipment and its
    /// look (the rig holds the fodder type's sprites).
    /// </summary>
    void SaveCharacter(Character character, BinaryWriter writer)
    {
        writer.Write(character.Strength);
        writer.Write(character.Damage);
        writer.Write(character.Money);
        writer.Write(character.Fame);
        writer.Write(character.IsFodder);
        writer.Write(character.FacingLeft);
        writer.Write(character.Life.BirthYear);
        writer.Write(character.Life.Lifespan);
        for (int i = 0; i < character.Equipment.Length; i++)
        {
            LootFactory.Save(character.Equipment[i], writer);
        }
        character.Rig.Save(writer);
    }

    void LoadCharacter(Character character, BinaryReader reader)
    {
        character.Strength = reader.ReadInt32();
        character.Damage = reader.ReadInt32();
        int money = reader.ReadInt32();
        int fame = reader.ReadInt32();
        if (money != 0)
        {
            character.ReceiveLoot(LootFactory.Create(StatBonusType.Money, money));
        }
        if (fame != 0)
        {
            character.ReceiveLoot(LootFactory.Create(StatBonusType.Fame, fame));
        }
        character.IsFodder = reader.ReadBoolean();
        character.FacingLeft = reader.ReadBoolean();
        character.Life.BirthYear = reader.ReadInt32();
        character.Life.Lifespan = reader.ReadInt32();
        for (int i = 0; i < character.Equipment.Length; i++)
        {
            Loot loot = LootFactory.Load(reader);
            if (loot != null)
            {
                character.ReceiveLoot(loot);
            }
        }
        character.Rig.Load(reader);
    }

    #endregion
}
