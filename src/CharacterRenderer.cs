using UnityEngine;

/// <summary>
/// Sorting and transparency of a character's whole rig at once. Each part is drawn at SortingOrder
/// plus its CharacterRigPart index, so the parts keep their order among themselves.
/// </summary>
public class CharacterRenderer : MonoBehaviour {
  private SpriteRenderer[] _partRenderers;
  private int _sortingOrder;

  public int SortingOrder {
    get {
      return _sortingOrder;
    }
    set {
      _sortingOrder = value;
      for (int i = 0; i < _partRenderers.Length; i++) {
        _partRenderers[i].sortingOrder = _sortingOrder + i;
      }
    }
  }

  public int SortingLayerID {
    get {
      return _partRenderers[0].sortingLayerID;
    }
    set {
      for (int i = 0; i < _partRenderers.Length; i++) {
        _partRenderers[i].sortingLayerID = value;
      }
    }
  }

  public string SortingLayerName {
    set {
      for (int i = 0; i < _partRenderers.Length; i++) {
        _partRenderers[i].sortingLayerName = value;
      }
    }
  }

  public float Alpha {
    set {
      for (int i = 0; i < _partRenderers.Length; i++) {
        Color color = _partRenderers[i].color;
        color.a = value;
        _partRenderers[i].color = color;
      }
    }
  }

  private void Awake() {
    _partRenderers = GetComponentInChildren<CharacterRig>().GetComponentsInChildren<SpriteRenderer>();
    SortingOrder = 0;
  }
}
