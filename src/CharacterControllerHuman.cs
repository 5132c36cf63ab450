/*
 * Player controller that turns arrow-key or Jump presses into a TargetNode each frame. It raises
 * TargetNodeChanged whenever a target is set, by key or through SetTargetCoords. Refreshing the
 * possible moves also refreshes the child ActionGrid.
 */
using UnityEngine;

public class CharacterControllerHuman : CharacterController {
  private ActionGrid _actionGrid;
  public event System.Action<Node> TargetNodeChanged;

  protected override void Awake() {
    base.Awake();
    _actionGrid = GetComponentInChildren<ActionGrid>();
  }

  void Update() {
    bool isJumpButtonDown = Input.GetButtonDown("Jump");
    bool isLeftButtonDown = Input.GetKeyDown(KeyCode.LeftArrow);
    bool isUpButtonDown = Input.GetKeyDown(KeyCode.UpArrow);
    bool isRightButtonDown = Input.GetKeyDown(KeyCode.RightArrow);
    bool isDownButtonDown = Input.GetKeyDown(KeyCode.DownArrow);

    if (isJumpButtonDown || isLeftButtonDown || isUpButtonDown || isRightButtonDown || isDownButtonDown) {
      // If several arrows are pressed in one frame, West wins, then North, East and South. Jump
      // alone keeps Direction.None, which passes only if the refreshed list contains it.
      Direction direction = Direction.None;

      if (isLeftButtonDown) {
        direction = Direction.West;
      }
      else if (isUpButtonDown) {
        direction = Direction.North;
      }
      else if (isRightButtonDown) {
        direction = Direction.East;
      }
      else if (isDownButtonDown) {
        direction = Direction.South;
      }

      if (CanMoveInDirection(direction)) {
        TargetNode = _character.HostWorldArea.GetNodeAt(_character.WorldAreaCoords + direction);

        //EVENT
        if (TargetNodeChanged != null) {
          TargetNodeChanged(TargetNode);
        }
      }
    }

  }

  /// <summary>
  /// Sets the target without checking the possible-moves list, then raises the event.
  /// </summary>
  public void SetTargetCoords(Coords coords) {
    TargetNode = _character.HostWorldArea.GetNodeAt(coords);

    //EVENT
    if (TargetNodeChanged != null) {
      TargetNodeChanged(TargetNode);
    }
  }

  public override void RefreshPossibleMoves(bool mustMove = false, bool includeBorderPaths = true) {
    base.RefreshPossibleMoves(mustMove, includeBorderPaths);
    // Runs after the base list has been rebuilt.
    _actionGrid.Refresh();
  }
}
