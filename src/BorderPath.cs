/*
 * Turns a border node into a one-way passage to a paired BorderPath in another world area.
 * DoAction marks both areas for the visit-all-worlds quest, moves the player across, and reports
 * completion once the move finishes. A _found flag is saved with the node; it makes the discovery
 * effect play only once and keeps the node's cell open each new generation.
 */
using System.IO;
using I2.Loc;
using UnityEngine;

public class BorderPath : Node
{
    private bool _found;
    public BorderPath Destination { get; set; }

    public override bool HasAction()
    {
        // There is only an action when a destination is set.
        return Destination != null;
    }

    public override void DoAction()
    {
        if (Destination != null)
        {
            Player player = GameManager.Instance.Player;
            World world = GameManager.Instance.World as World;
            if( world != null)
            {
                // Both areas are checked off for the visit-all-worlds quest, but only when the
                // world is the concrete World type.
                world.VisitAllWorldsQuest.OnItemChecked(HostWorldArea);
                world.VisitAllWorldsQuest.OnItemChecked(Destination.HostWorldArea);
            }
            // The player is removed from the current area before the destination is activated and
            // set as the move target.
            HostWorldArea.RemoveCharacter(player);
            Destination.SetActive(true);
            player.Controller.TargetNode = Destination;
            player.MoveComplete += OnPlayerMoveComplete;
            player.Move();
        }
        else
        {
            // With no destination, completion is reported at once so the action queue keeps going.
            ReportActionComplete();
        }
    }

    private void OnPlayerMoveComplete(Character player)
    {
        // Unsubscribes first, so this handler runs for one move only.
        player.MoveComplete -= OnPlayerMoveComplete;
        player.HostWorldArea.OnDiscovered();
        ReportActionComplete();
    }

    public override void OnDiscovered()
    {
        if (!_found)
        {
            PlayEffect("FX/LevelUpParticleFX", true, 1.5f);
            _found = true;
        }
    }

    public override void OnNewGenerationStarted()
    {
        base.OnNewGenerationStarted();
        if (_found)
        {
            // Reveal Neighbor
            int revealRadius = 0;
            // With revealRadius 0, the loops visit only the node's own coordinates; their squared
            // distance of 0 passes the test, so only that cell is opened.
            float radiusSqr = revealRadius * revealRadius;
            Coords initialCoords = this.WorldAreaCoords;
            Coords coords = new Coords();
            for (coords.y = initialCoords.y - revealRadius; coords.y <= initialCoords.y + revealRadius; coords.y++)
            {
                for (coords.x = initialCoords.x - revealRadius; coords.x <= initialCoords.x + revealRadius; coords.x++)
                {
                    if (coords.SqrDistance(initialCoords) <= radiusSqr)
                    {
                        this.HostWorldArea.Open(coords);
                    }
                }
            }
        }
    }

    public override string GetName()
    {
        return GetTypeName();
    }

    public override void SaveObjects(BinaryWriter writer)
    {
        base.SaveObjects(writer);
        // Saved after the base data; LoadObjects reads it back at the same position.
        writer.Write(_found);
    }

    public override void LoadObjects(BinaryReader reader)
    {
        base.LoadObjects(reader);
        _found = reader.ReadBoolean();
    }
}
