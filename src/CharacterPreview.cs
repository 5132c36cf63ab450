using UnityEngine;

/// <summary>
/// Shows a copy of a character's look. The rig of the copy is cloned from the first character shown
/// and takes the sprites and colours of each later one.
/// </summary>
public class CharacterPreview : MonoBehaviour {
  private CharacterRig _rig;

  public Character TargetCharacter {
    set {
      if (_rig == null) {
        _rig = Instantiate(value.Rig);
        _rig.transform.SetParent(transform, false);
        _rig.transform.localPosition = Vector3.zero;
        _rig.transform.localScale = Vector3.one;
      }
      _rig.CopyRig(value.Rig);
    }
  }
}
