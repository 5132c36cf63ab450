/*
 * A lair node that, once a year, spawns a leader and then fodder characters into its world area
 * until the leader dies, which clears the lair and makes it enterable. Entering the lair moves the
 * player onto its connected lair. Each year change runs CheckSpawn, which also re-arms a lair that
 * has stayed cleared for more than 100 years. Spawn strength grows with area difficulty and
 * elapsed centuries, and saves split scalars (SaveObjects) from the links to the connected lair
 * and the leader (SaveConnections).
 */
using UnityEngine;
using I2.Loc;
using System;
using System.IO;

public class Lair : Node
{
    public int SpawnDelay;
    private int _nextSpawnYear;

    private NodeClearedHandler _clearedHandler;

    private int _yearCleared;

    private CharacterType _fodderType;
    
    private int _baseStrength;

    /// <summary>
    /// The living leader this lair watches; while it is null, the next spawn creates a new leader
    /// instead of fodder.
    /// </summary>
    private Character _leader;

    public Lair ConnectedLair { get; set; }

    protected override void Awake()
    {
        base.Awake();

        _clearedHandler = GetComponent<NodeClearedHandler>();

        GameManager.Instance.YearChanged += OnYearChanged;
    }

    protected override void OnDestroy()
    {
        GameManager.Instance.YearChanged -= OnYearChanged;
        base.OnDestroy();
    }

    protected override string[] GetDescriptionArgs()
    {
        return new string[] { SpawnDelay.ToString() };
    }

    public override void Initialize()
    {
        base.Initialize();

        _clearedHandler.Initialize();

        Enterable = false;

        _fodderType = HostWorldArea.Skin.FodderType;

        // Difficulty 1 gives 1, and difficulty 3 gives 1 + 5 * 2 = 11.
        _baseStrength = 1 + (5 * (HostWorldArea.Difficulty-1));

        // The first spawn is due one year after initialization.
        _nextSpawnYear = GameManager.Instance.CurrentYear + 1;
    }

    void OnLeaderDied(Character leader)
    {
        if (!_clearedHandler.Cleared)
        {
            _clearedHandler.Cleared = true;
            Enterable = true;
            _yearCleared = GameManager.Instance.CurrentYear;
            // If the connected lair is already cleared, its clear year is set to this one so both
            // re-arm after the same span.
            if(ConnectedLair._clearedHandler.Cleared)
                ConnectedLair._yearCleared = _yearCleared;
            _leader = null;
        }
    }

    public override void PlayerEnters()
    {
        base.PlayerEnters();

        Player player = GameManager.Instance.Player;

        ConnectedLair.HostWorldArea.OpenNeighbors(ConnectedLair.WorldAreaCoords);

        ConnectedLair.AddCharacter(player,true,true);

        player.Controller.RefreshPossibleMoves();

        var cameraController = GameManager.Instance.CameraController;
        cameraController.TargetPosition = player.transform.position;
    }

    /// <summary>
    /// Dropping the tracked leader makes the next spawn create a new leader of the new type; the
    /// old leader's death is no longer watched.
    /// </summary>
    public void ChangeFodderType(CharacterType charType)
    {
        _fodderType = charType;

        if (_leader != null)
        {
            _leader.Died -= OnLeaderDied;
            _leader = null;
        }
    }

    public void AddToBaseStrength(int value)
    {
        _baseStrength += value;
    }

    public void CheckSpawn(int currentYear, bool bypassAndReset = false)
    {
        if(bypassAndReset)
        {
            Debug.Log("Bypassing and resetting lair!");
        }

        // Grouped as (cleared and more than 100 years since clearing) or bypass: a lair cleared in
        // year 300 re-arms at year 401, not 400.
        if (_clearedHandler.Cleared && (currentYear - _yearCleared) > 100 || bypassAndReset)
        {
            _clearedHandler.Cleared = false;
            if (Quest)
            {
                Quest.Complete = false;
                Quest.CurrentFameReward = Quest.FameReward;

                // A lair with a quest spawns at once on reset, whatever _nextSpawnYear says.
                bypassAndReset = true;
            }
        }

        // Integer division counts whole centuries: base 11 in year 250 at difficulty 3 gives 11 +
        // 2 * 4 = 19.
        int fodderStrength = _baseStrength + (currentYear / 100) * (HostWorldArea.Difficulty+1);

        if (!_clearedHandler.Cleared)
        {
            if (_nextSpawnYear <= currentYear || bypassAndReset)
            {
                _nextSpawnYear = currentYear + SpawnDelay;

                if (_leader == null)
                {
                    _leader = CharacterFactory.CreateFodder(_fodderType, fodderStrength);
                    _leader.IsFodder = false;
                    // The leader loses fodder status and gets 15 per difficulty level on top of
                    // the strength the factory gave it, for example 45 at difficulty 3.
                    _leader.Strength += 15 * HostWorldArea.Difficulty;
                    var controller = _leader.GetComponent<CharacterControllerAI>();
                    controller.UseDestination = true;
                    controller.Destination = this.WorldAreaCoords;

                    int material = 0;

                    // Areas above difficulty 1 give the leader's combat trait material 1 instead
                    // of 0.
                    if(HostWorldArea.Difficulty > 1)
                        material = 1;

                    Equipment reward = LootFactory.RandomTrait(LootCategory.Combat, material, material);

                    _leader.ReceiveLoot(reward);
                    AddCharacter(_leader, true, true);

                    _leader.Died += OnLeaderDied;
                }
                else
                {
                    // Fodder is added only while the area is under its fodder cap; the spawn year
                    // has already advanced, so a blocked spawn waits a full SpawnDelay.
                    if (HostWorldArea.FodderCount < HostWorldArea.MaxFodder)
                    {
                        var fodder = CharacterFactory.CreateFodder(_fodderType, fodderStrength);
                        var fodderController = fodder.GetComponent<CharacterControllerAI>();

                        NodeType typeToFind = NodeType.Empty;
                        // Trolls head to a random forest node and raiders to a random sand node;
                        // other types look for empty nodes, and with no match the fodder gets no
                        // destination.
                        if(_fodderType == CharacterType.Troll) { typeToFind = NodeType.Forest; }
                        else if(_fodderType == CharacterType.Raider) { typeToFind = NodeType.Sand; }

                        var result = HostWorldArea.FindNodes(typeToFind);

                        if(result != null && result.Count >= 1)
                        {
                            fodderController.Destination = result[UnityEngine.Random.Range(0,result.Count)].WorldAreaCoords;
                            fodderController.UseDestination = true;
                        }

                        AddCharacter(fodder, true, true);
                    }
                }
            }
        }
    }

    void OnYearChanged(int currentYear)
    {
        CheckSpawn(currentYear);
    }

    public override string GetName()
    {
        string template = GetTypeName();
        try
        {
            template = string.Format(ScriptLocalization.Get("Name Type Template"),
                        _fodderType.ToString(), template);
        }
        catch (System.FormatException e)
        {
            Debug.LogWarning(e.Message + "\nNode name format failed. Type == " + type + ", Key == " + NameKey + ", Name Template == " + template);
        }

        return template;
    }

    public override void SaveObjects(BinaryWriter writer)
    {
        base.SaveObjects(writer);

        // Each value is stored in 16 bits, the fodder type in 8, and LoadObjects must read them
        // back in this order.
        writer.Write((short)_nextSpawnYear);
        writer.Write((short)_yearCleared);
        writer.Write((byte)_fodderType);
        writer.Write((short)_baseStrength);
    }

    public override void LoadObjects(BinaryReader reader)
    {
        base.LoadObjects(reader);

        _nextSpawnYear = reader.ReadInt16();
        _yearCleared = reader.ReadInt16();
        Enterable = _clearedHandler.Cleared;
        _fodderType = (CharacterType) reader.ReadByte();
        _baseStrength = reader.ReadInt16();
    }

    public override void SaveConnections(BinaryWriter writer)
    {
        base.SaveConnections(writer);

        writer.Write(ConnectedLair.transform.position.x);
        writer.Write(ConnectedLair.transform.position.y);

        // The leader is stored as its transform position plus its index among its host node's
        // characters; LoadConnections finds the node at that position, takes the character at that
        // index and resubscribes to its death.
        writer.Write(_leader != null);
        if (_leader != null)
        {
            writer.Write(_leader.transform.position.x);
            writer.Write(_leader.transform.position.y);
            writer.Write((byte)_leader.HostNode.Characters.IndexOf(_leader));
        }
    }

    public override void LoadConnections(BinaryReader reader)
    {
        base.LoadConnections(reader);

        var position = new Vector2(reader.ReadSingle(), reader.ReadSingle());
        ConnectedLair = GameManager.Instance.World.GetNode(position) as Lair;

        bool hasLeader = reader.ReadBoolean();
        if (hasLeader)
        {
            var nodePosition = new Vector2(reader.ReadSingle(), reader.ReadSingle());
            var node = GameManager.Instance.World.GetNode(nodePosition);
            _leader = node.Characters[reader.ReadByte()];
            _leader.Died += OnLeaderDied;
        }
    }
}
