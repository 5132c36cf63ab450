/*
 * Links two airship nodes as a pair, so that entering one moves the player to the other. Setting
 * ConnectedAirship on either side makes the link two-way and watches the partner's Destroyed
 * event. PlayerEnters does the transfer. The link is saved as the partner's world position and
 * restored in LoadConnections by looking that node up in the world.
 */
using System.IO;
using I2.Loc;
using UnityEngine;

public class Airship : Node
{
    private int _stationID;
    private Airship _connectedAirship;
    public Airship ConnectedAirship
    {
        get
        {
            return _connectedAirship;
        }
        set
        {
            // The equality check stops the two-way assignment from recursing. A sets B's link to
            // A, then B sets A's link to B; that value is already B, so nothing more happens.
            if (_connectedAirship != value)
            {
                if (_connectedAirship != null)
                {
                    _connectedAirship.Destroyed -= OnConnectedAirshipDestroyed;
                }
                _connectedAirship = value;
                // The airship can only be entered while it has a partner.
                this.Enterable = _connectedAirship != null;
                if (_connectedAirship != null)
                {
                    _connectedAirship.Destroyed += OnConnectedAirshipDestroyed;
                    _connectedAirship.ConnectedAirship = this;
                }
            }
        }
    }

    protected override string[] GetDescriptionArgs()
    {
        return new string[] { "TODO" };
    }

    protected override void Awake()
    {
        base.Awake();
        _stationID = 1;
    }

    public override void PlayerEnters()
    {
        base.PlayerEnters();
        if (ConnectedAirship != null)
        {
            Player player = GameManager.Instance.Player;
            SoundEffectsController.Play(SoundType.Pigeon, 1.0f, 1.0f);
            // The partner is shown and the neighbors of its area are opened before the player is
            // placed there. This airship's own renderer is hidden last.
            ConnectedAirship.Renderer.enabled = true;
            // Reveal Neighbors
            ConnectedAirship.HostWorldArea.OpenNeighbors(ConnectedAirship.WorldAreaCoords);
            ConnectedAirship.AddCharacter(player, true, true);
            // After the move, possible moves are recomputed, the camera is aimed at the player's
            // new position and the new area is marked discovered.
            player.Controller.RefreshPossibleMoves(false, true);
            CameraController cameraController = GameManager.Instance.CameraController;
            cameraController.TargetPosition = player.transform.position;
            player.HostWorldArea.OnDiscovered();
            Renderer.enabled = false;
        }
    }

    private void OnConnectedAirshipDestroyed(Node connectedStation)
    {
        ConnectedAirship = null;
    }

    public override void SaveConnections(BinaryWriter writer)
    {
        base.SaveConnections(writer);
        // Writes a flag, then the partner's x and y as floats. LoadConnections reads the same
        // three values in the same order.
        writer.Write(ConnectedAirship != null);
        if (ConnectedAirship != null)
        {
            writer.Write(ConnectedAirship.transform.position.x);
            writer.Write(ConnectedAirship.transform.position.y);
        }
    }

    public override void LoadConnections(BinaryReader reader)
    {
        base.LoadConnections(reader);
        bool hasConnection = reader.ReadBoolean();
        if (hasConnection)
        {
            Vector2 connectedPosition = new Vector2(
                reader.ReadSingle(),
                reader.ReadSingle());
            // Skipped when the partner loaded first and already linked this side through the
            // two-way setter.
            if (ConnectedAirship == null)
            {
                // Connect with Airship
                ConnectedAirship = GameManager.Instance.World.GetNode(connectedPosition) as Airship;
            }
        }
    }
}
