/*
 * A station produces tickets and can be linked to another station by bringing it a ticket made
 * elsewhere. While unlinked, it is closed, counts as a town improvement, keeps producing, and
 * records each ticket it makes. Linking clears it, completes its quest, opens it, stops production
 * and withdraws each recorded ticket from wherever it lies. Setting ConnectedStation on one side
 * also sets it on the other, and entering a linked station moves the player to its partner. A link
 * is saved as the partner's position and restored through the world node lookup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Station : Node
{
    #region Fields

    LootProducer _producer;
    Station _connectedStation;
    NodeClearedHandler _clearedHandler;

    int _stationID;
    /// <summary>
    /// Tickets from this station, added by the producer handler or by AddTicket, so that they can
    /// be withdrawn once the station is linked.
    /// </summary>
    List<Equipment> _producedTickets;

    #endregion

    #region Properties

    public Station ConnectedStation
    {
        get { return _connectedStation; }
        set
        {
            // This guard ends the mutual assignment: A sets B, B sets A back, and A sees an equal
            // value and stops.
            if (_connectedStation != value)
            {
                if (_connectedStation != null)
                {
                    // Stops listening to the previous partner, so its destruction no longer
                    // unlinks this station.
                    _connectedStation.Destroyed -= OnConnectedStationDestroyed;
                }

                _connectedStation = value;
                if (_connectedStation != null)
                {
                    _connectedStation.Destroyed += OnConnectedStationDestroyed;
                    _connectedStation.ConnectedStation = this;
                    _clearedHandler.Cleared = true;
                    if (this.Quest != null)
                    {
                        this.Quest.Complete = true;
                    }

                    Enterable = true;
                    TownImprovement = false;
                    _producer.StopProduction();

                    // Each recorded ticket is removed from the node holding it. A ticket with no
                    // host node is removed from the player.
                    for (int i = 0; i < _producedTickets.Count; i++)
                    {
                        if (_producedTickets[i] != null)
                        {
                            if (_producedTickets[i].HostNode != null)
                            {
                                _producedTickets[i].HostNode.RemoveLoot(_producedTickets[i]);
                            }
                            else
                            {
                                GameManager.Instance.Player.RemoveLoot(_producedTickets[i]);
                            }
                        }
                    }

                    _producedTickets.Clear();
                }
                else
                {
                    if (_connectedStation != null)
                    {
                        _connectedStation.ConnectedStation = null;
                    }

                    // Unlinking reverts the node to closed, improvement and producing.
                    _clearedHandler.Cleared = false;

                    Enterable = false;
                    TownImprovement = true;

                    _producer.StartProduction();
                }
            }
        }
    }

    #endregion

    #region Methods

    protected override void Awake()
    {
        base.Awake();

        _clearedHandler = GetComponent<NodeClearedHandler>();

        _producer = GetComponent<LootProducer>();
        _producer.LootProduced += OnTicketProduced;

        _producedTickets = new List<Equipment>();

        _stationID = 1;
    }

    protected override string[] GetDescriptionArgs()
    {
        // The producer is looked up here if Awake has not cached it yet.
        if (_producer == null) _producer = GetComponent<LootProducer>();
        return new string[] { _producer.SpawnDelay.ToString() };
    }

    public override void Initialize()
    {
        base.Initialize();

        _clearedHandler.Initialize();
        Enterable = false;
        // The quest is the world's single shared connect-stations quest, so linking any station
        // completes that shared quest.
        this.Quest = (HostWorldArea.HostWorld as World).ConnectStationsQuest;
    }

    void OnTicketProduced(LootHost ticketHost)
    {
        var ticket = ticketHost.Loot as Equipment;
        // Source is how another station recognises that this ticket came from elsewhere.
        ticket.Source = this;
        _producedTickets.Add(ticket);

        // Prunes entries whose tickets were destroyed, since destroyed Unity objects compare equal
        // to null.
        _producedTickets.RemoveAll(t => t == null);
    }

    public override bool HasAction()
    {
        // True only while the station is uncleared and the player holds a ticket whose Source is
        // not this station.
        bool hasAction = false;

        Player player = GameManager.Instance.Player;
        if (!_clearedHandler.Cleared)
        {
            for (int i = 0; i < player.Equipment.Length; i++)
            {
                if (player.Equipment[i] != null &&
                    player.Equipment[i].Type == EquipmentType.Ticket)
                {
                    var otherStation = player.Equipment[i].Source as Station;
                    if (!ReferenceEquals(otherStation, this))
                    {
                        hasAction = true;
                        break;
                    }
                }
            }
        }

        return hasAction;
    }

    public override void DoAction()
    {
        if (!_clearedHandler.Cleared)
            StartCoroutine(DoConnect());
    }

    IEnumerator DoConnect()
    {
        var player = GameManager.Instance.Player;

        // Uses the first qualifying ticket in slot order and stops after one link.
        for (int i = 0; i < player.Equipment.Length; i++)
        {
            if (player.Equipment[i] != null &&
                player.Equipment[i].Type == EquipmentType.Ticket &&
                player.Equipment[i].Source != null)
            {
                var otherStation = player.Equipment[i].Source.GetComponent<Station>();
                if (otherStation != null && !ReferenceEquals(otherStation, this))
                {
                    player.PlayAttack();
                    yield return new WaitForSeconds(0.3f);
                    // The ticket is consumed after the 0.3 s wait, at the same slot index found
                    // before the wait.
                    player.RemoveEquipment(i);
                    SoundEffectsController.Play(SoundType.StationWhistle, 1f, 1f);
                    // Goes through the property, so both stations are linked and this station's
                    // tickets are withdrawn.
                    ConnectedStation = otherStation;
                    Scaler.Pulse();
                    break;
                }
            }
        }

        // Reached whether or not a usable ticket was found, so the action always finishes.
        ReportActionComplete();
    }

    public override void PlayerEnters()
    {
        base.PlayerEnters();

        if (ConnectedStation != null)
        {
            var player = GameManager.Instance.Player;
            
            // The partner's surroundings are opened and the player is placed there, then the
            // possible moves are recomputed and the camera follows the player.
            ConnectedStation.HostWorldArea.OpenNeighbors(ConnectedStation.WorldAreaCoords);
            ConnectedStation.AddCharacter(player, true, true);
            player.Controller.RefreshPossibleMoves();

            var cameraController = GameManager.Instance.CameraController;
            cameraController.TargetPosition = player.transform.position;
        }
    }

    void OnConnectedStationDestroyed(Node connectedStation)
    {
        // Unlinks when the partner is destroyed; the property also detaches this handler.
        ConnectedStation = null;
    }

    public void AddTicket(Equipment ticket)
    {
        _producedTickets.Add(ticket);
    }

    public override void SaveConnections(System.IO.BinaryWriter writer)
    {
        base.SaveConnections(writer);

        // Format: bool linked, then the partner's x and y position floats.
        writer.Write(ConnectedStation != null);
        if (ConnectedStation != null)
        {
            writer.Write(ConnectedStation.transform.position.x);
            writer.Write(ConnectedStation.transform.position.y);
        }
    }

    public override void LoadConnections(System.IO.BinaryReader reader)
    {
        base.LoadConnections(reader);

        bool hasConnectedStation = reader.ReadBoolean();
        if (hasConnectedStation)
        {
            var connectedStationPosition = new Vector2(reader.ReadSingle(), reader.ReadSingle());
            // The partner's own load may already have linked both sides through the mutual setter,
            // so the link is set only if it is still empty. The position floats are read either
            // way to keep the stream aligned.
            if (ConnectedStation == null)
            {
                ConnectedStation = GameManager.Instance.World.GetNode(connectedStationPosition) as Station;
            }
        }
    }

    #endregion
}
