/*
 * AI controller that chooses TargetNode each time possible moves are refreshed. With
 * UseDestination set it steps to the enterable neighbour nearest Destination; otherwise it takes a
 * random move from the base list. UseDestination and Destination are saved after the base
 * connection data.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class CharacterControllerAI : CharacterController {
  public bool UseDestination {
    get;
    set;
  }

  public Coords Destination {
    get;
    set;
  }

  public override void RefreshPossibleMoves(bool mustMove = false, bool includeBorderPaths = true) {
    base.RefreshPossibleMoves(mustMove, includeBorderPaths);
    Coords characterCoords = _character.WorldAreaCoords;
    Coords destination = Destination;

    // This branch tests the neighbours again with CharacterCanMoveTo alone, not with the list the
    // base call just built.
    if (UseDestination) {
      //get target node closest to target destination
      List<Coords> targetCandidates = new List<Coords>();
      float targetDistance = float.MaxValue;
      int index = 0;

      if (mustMove) {
        //skip stand still that is the first index in Direction
        index = 1;
      }
      for (int i = index; i < 5; ++i) {
        Coords moveCoords = characterCoords + (Direction)i;
        Node node = _character.HostWorldArea.GetNodeAt(moveCoords);

        if (node != null && node.CharacterCanMoveTo(_character)) {
          // Squared distance, which is enough for comparing. Destination (5,5) gives 1 for both
          // (4,5) and (5,4), so both are kept as tied candidates.
          float distance = ((destination.x - moveCoords.x)*(destination.x - moveCoords.x))+((destination.y - moveCoords.y)*(destination.y - moveCoords.y));
          if (distance < targetDistance) {
            targetDistance = distance;
            targetCandidates.Clear();
            targetCandidates.Add(moveCoords);
          }
          else if(distance == targetDistance) {
            targetCandidates.Add(moveCoords);
          }
        }
      }

      //get random target node
      if (targetCandidates.Count > 0) {
        TargetNode = _character.HostWorldArea.GetNodeAt(targetCandidates[Random.Range(0, targetCandidates.Count)]);
      }
    }
    else {
      TargetNode = _character.HostWorldArea.GetNodeAt(GetRandomTargetCoords());
    }
  }
  public override void SaveConnections(BinaryWriter writer) {
    base.SaveConnections(writer);
    writer.Write(UseDestination);
    // Each coordinate is cast to a byte, so only values from 0 to 255 come back unchanged on load.
    writer.Write((byte)Destination.x);
    writer.Write((byte)Destination.y);
  }

  public override void LoadConnections(BinaryReader reader) {
    base.LoadConnections(reader);
    UseDestination = reader.ReadBoolean();
    // Reads the fields in the order SaveConnections wrote them, after the base data.
    Destination = new Coords(reader.ReadByte(), reader.ReadByte());
  }
}
