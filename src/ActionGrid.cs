using UnityEngine;

/// <summary>
/// Shows which neighbour cells the character beneath it can move to. Its children are the West,
/// North, East and South highlights, in Direction order.
/// </summary>
public class ActionGrid : MonoBehaviour {
  private CharacterController _controller;

  private void Awake() {
    _controller = transform.parent.GetComponent<CharacterController>();
  }

  public void Refresh() {
    for (int i = 0; i < transform.childCount; i++) {
      transform.GetChild(i).gameObject.SetActive(_controller.CanMoveInDirection((Direction)(i + 1)));
    }
  }
}
