/*
 * Base for character movement controllers. RefreshPossibleMoves fills a per-character list of
 * directions whose neighbour node accepts the character. CanMoveInDirection, CanMoveToCoords,
 * GetRandomTargetCoords and PrepareFlee read that list to check a step or to pick TargetNode.
 * Subclasses override RefreshPossibleMoves to choose their own target after the list is built.
 * SaveConnections and LoadConnections keep TargetNode by its world position.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public abstract class CharacterController : MonoBehaviour {
  protected Character _character;
  /// <summary>
  /// Null until the first RefreshPossibleMoves call, and replaced with a new list on every later
  /// call.
  /// </summary>
  private List<Direction> _possibleMoves;

  public Node TargetNode {
    get;
    set;
  }

  protected virtual void Awake() {
    _character = GetComponent<Character>();
  }

  protected virtual void Start() {
  }

  public virtual void Initialize() {
  }

  /// <summary>
  /// Rebuilds the list of enterable neighbour directions; must run before CanMoveInDirection,
  /// GetRandomTargetCoords or CanMoveToCoords, which read that list.
  /// </summary>
  public virtual void RefreshPossibleMoves(bool mustMove = false, bool includeBorderPaths = true) {
    // A fresh list drops directions that were valid from the character's previous cell.
    _possibleMoves = new List<Direction>();
    Coords characterCoords = _character.WorldAreaCoords;
    int directionIndex = 0;

    if (mustMove) {
      //skip stand still that is the first index in Direction
      directionIndex = 1;
    }

    // Indices 0 to 4 are cast straight to Direction, so mustMove true tests only 1 to 4.
    for (int i = directionIndex; i < 5; i++) {
      Direction direction = (Direction)i;
      // A null result means there is no node there, and that direction is skipped.
      Node node = _character.HostWorldArea.GetNodeAt(characterCoords + direction);

      if (node != null) {
        // With includeBorderPaths false, a BorderPath node is left out even when the character
        // could enter it.
        if (includeBorderPaths || !(node is BorderPath)) {
          if (node.CharacterCanMoveTo(_character)) {
            _possibleMoves.Add(direction);
          }
        }
      }
    }
  }

  public bool CanMoveInDirection(Direction direction) {
    return _possibleMoves.Contains(direction);
  }

  public virtual bool CanMoveToCoords(Coords coords) {
    bool result = false;
    Direction moveDirection;

    // Coords that are neither the own cell nor a single-step offset fail CoordsToDirection and return false.
    if (Coords.CoordsToDirection(coords - _character.WorldAreaCoords, out moveDirection) && CanMoveInDirection(moveDirection)) {
      result = true;
    }

    return result;
  }

  /// <summary>
  /// Picks one listed direction uniformly at random. With an empty list the Direction.None offset
  /// is added to the character's own coords instead.
  /// </summary>
  protected Coords GetRandomTargetCoords() {
    Direction moveDirection = Direction.None;

    if (_possibleMoves.Count > 0) {
      //get random target node
      moveDirection = _possibleMoves[Random.Range(0, _possibleMoves.Count)];
    }

    return _character.WorldAreaCoords + moveDirection;
  }

  /// <summary>
  /// Sets TargetNode to a neighbour holding the fewest characters, breaking ties at random. For
  /// example, neighbours holding 2, 0 and 0 characters give two candidates, and one is chosen. With
  /// no possible move, TargetNode becomes the current HostNode.
  /// </summary>
  public void PrepareFlee() {
    //find node with the lowest amount of characters
    RefreshPossibleMoves(/* mustMove = */ true, /* includeBorderPaths = */ false);
    Node current = _character.HostNode;
    List<Node> candidates = new List<Node>();

    int minCount = int.MaxValue;
    if (_possibleMoves != null && _possibleMoves.Count > 0) {
      for(int i=0; i<_possibleMoves.Count; ++i) {

        Node node = _character.HostWorldArea.GetNodeAt(_character.WorldAreaCoords+_possibleMoves[i]);
        if (node.Characters.Count < minCount) {
          candidates.Clear();
          candidates.Add(node);
          minCount = node.Characters.Count;
        }
        else if(node.Characters.Count == minCount) {
          candidates.Add(node);
        }
      }

      current = candidates[Random.Range(0, candidates.Count)];
    }

    TargetNode = current;
  }

  public virtual void SaveObjects(BinaryWriter writer) {}
  public virtual void LoadObjects(BinaryReader reader) {}

  /// <summary>
  /// Writes a presence flag, then the target's x and y position as floats. LoadConnections reads
  /// the same fields in the same order.
  /// </summary>
  public virtual void SaveConnections(BinaryWriter writer) {
    writer.Write(TargetNode != null);
    if(TargetNode != null) {
      writer.Write(TargetNode.transform.position.x);
      writer.Write(TargetNode.transform.position.y);
    }
  }

  public virtual void LoadConnections(BinaryReader reader) {
    bool hasTargetNode = reader.ReadBoolean();
    if (hasTargetNode) {
      Vector2 nodePosition = new Vector2(reader.ReadSingle(), reader.ReadSingle());
      // The node is found again by its saved position, not by a stored reference.
      TargetNode = GameManager.Instance.World.GetNode(nodePosition);
    }

  }

}
