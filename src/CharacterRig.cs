/*
 * Holds the character's body-part SpriteRenderers, indexed by CharacterRigPart value. Per-part
 * setters raise Changed, and a coroutine makes the eyes blink. Save writes each renderer's sprite
 * index, taken from CharacterFactory.GetIndex, followed by every colour. Load reads both back and
 * applies them through SetParts. GetIndices, GetColors, LoadIndices and LoadColors expose the same
 * two arrays separately.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class CharacterRig : MonoBehaviour {
  /// <summary>
  /// Position i must hold the renderer for (int)CharacterRigPart i, so the child order returned by
  /// GetComponentsInChildren has to follow the enum.
  /// </summary>
  private SpriteRenderer[] _partSpriteRenderers;

  public event System.Action Changed;

  /// <summary>
  /// Reads only the head colour. Setting it colours head, ears and nose, raising Changed three
  /// times.
  /// </summary>
  public Color SkinColor {
    get {
      return GetPart(CharacterRigPart.Head).color;
    }
    set {
      SetPart(CharacterRigPart.Head, value);
      SetPart(CharacterRigPart.Ear, value);
      SetPart(CharacterRigPart.Nose, value);
    }
  }

  public Color HairColor {
    get {
      return GetPart(CharacterRigPart.Hair).color;
    }
    set {
      SetPart(CharacterRigPart.Hair, value);
      SetPart(CharacterRigPart.Hair_Back, value);
      SetPart(CharacterRigPart.Facial_Hair, value);
    }
  }

  private bool _blinkingOn;
  /// <summary>
  /// Turning it on restarts the blink coroutine; turning it off only stores the flag.
  /// </summary>
  public bool BlinkingOn {
    get {
      return _blinkingOn;
    }
    set {
      _blinkingOn = value;
      if (_blinkingOn) {
        if (_blinkCoroutine != null) {
          StopCoroutine(_blinkCoroutine);
        }
        _blinkCoroutine = StartCoroutine(BlinkEyes());
      }
    }
  }

  private Coroutine _blinkCoroutine;

  private void Awake() {
    _partSpriteRenderers = transform.GetComponentsInChildren<SpriteRenderer>();
  }

  /// <summary>
  /// Resets to open eyes, since OnDisable may have stopped the coroutine mid-blink, then restarts
  /// blinking if it is enabled.
  /// </summary>
  void OnEnable() {
    GetPart(CharacterRigPart.Eyes_Neutral).enabled = true;
    GetPart(CharacterRigPart.Eyes_Closed).enabled = false;
    if (BlinkingOn) {
      _blinkCoroutine = StartCoroutine(BlinkEyes());
    }
  }

  void OnDisable() {
    if (_blinkCoroutine != null) {
      StopCoroutine(_blinkCoroutine);
    }
  }

  public SpriteRenderer GetPart(CharacterRigPart part) {
    return _partSpriteRenderers[(int)part];
  }

  public void SetPart(CharacterRigPart part, Sprite sprite) {
    _partSpriteRenderers[(int)part].sprite = sprite;

    //EVENT
    if (Changed != null) {
      Changed();
    }
  }

  public void SetPart(CharacterRigPart part, Color color) {
    _partSpriteRenderers[(int)part].color = color;

    //EVENT
    if(Changed != null) {
      Changed();
    }
  }

  /// <summary>
  /// Copies sprites and colours from index 1 onward, skipping element 0, and raises no Changed
  /// event.
  /// </summary>
  public void CopyRig(CharacterRig rig) {
    for (int i = 1; i < _partSpriteRenderers.Length; i++) {
      _partSpriteRenderers[i].sprite = rig._partSpriteRenderers[i].sprite;
      _partSpriteRenderers[i].color = rig._partSpriteRenderers[i].color;
    }
  }

  private IEnumerator BlinkEyes() {
    SpriteRenderer eyesNeutral = GetPart(CharacterRigPart.Eyes_Neutral);
    SpriteRenderer eyesBlink = GetPart(CharacterRigPart.Eyes_Closed);

    while (true) {
      eyesNeutral.enabled = true;
      eyesBlink.enabled = false;
      // Integer Range(2, 10) keeps the eyes open for 2 to 9 whole seconds, then they close for 0.2
      // seconds.
      yield return new WaitForSeconds(Random.Range(2, 10));
      eyesNeutral.enabled = false;
      eyesBlink.enabled = true;
      yield return new WaitForSeconds(0.2f);
    }
  }

  /// <summary>
  /// Calls Awake itself when the renderers have not been collected yet. Each part raises Changed.
  /// </summary>
  public void BlackOut() {
    if (_partSpriteRenderers == null) {
      Awake();
    }
    if (_partSpriteRenderers != null) {
      for (int i = 0; i < _partSpriteRenderers.Length; i++) {
        CharacterRigPart part = (CharacterRigPart)i;
        if (_partSpriteRenderers[i] != null) {
          SetPart(part, Color.black);
        }
      }
    }
  }

  public void WhiteOut() {
    if (_partSpriteRenderers == null) {
      Awake();
    }

    if (_partSpriteRenderers != null) {
      for (int i = 0; i < _partSpriteRenderers.Length; i++) {
        CharacterRigPart part = (CharacterRigPart)i;
        if (_partSpriteRenderers[i] != null) {
          SetPart(part, Color.white);
        }
      }
    }
  }

  /// <summary>
  /// Layout is one sbyte per renderer followed by one colour per renderer. Load reads the same
  /// count, so the renderer count must match when loading.
  /// </summary>
  public void Save(BinaryWriter writer) {
    //sprites
    for (int i = 0; i < _partSpriteRenderers.Length; i++) {
      Sprite sprite = _partSpriteRenderers[i].sprite;
      sbyte index = CharacterFactory.GetIndex(sprite);
      writer.Write(index);
    }

    //colors
    for (int i = 0; i < _partSpriteRenderers.Length; i++) {
      SaveLoadManager.Write(writer, (Color32)_partSpriteRenderers[i].color, false);
    }
  }

  public void Load(BinaryReader reader) {
    if (_partSpriteRenderers == null) {
      Awake();
    }
    sbyte[] indices = LoadIndices(reader);
    Color32[] colors = LoadColors(reader);
    SetParts(indices, colors);
  }

  public sbyte[] LoadIndices(BinaryReader reader) {

    sbyte[] indices = new sbyte[_partSpriteRenderers.Length];
    for (int i = 0; i < _partSpriteRenderers.Length; i++) {
      indices[i] = reader.ReadSByte();
    }
    return indices;
  }

  public Color32[] LoadColors(BinaryReader reader) {
    Color32[] colors = new Color32[_partSpriteRenderers.Length];
    for (int i = 0; i < _partSpriteRenderers.Length; i++) {
      colors[i] = SaveLoadManager.ReadColor32(reader, false);
    }

    return colors;
  }


  /// <summary>
  /// Applies nothing unless both arrays are exactly as long as the renderer list. Index 0 is
  /// skipped, as in CopyRig, a negative index clears the sprite, and no Changed event is raised.
  /// </summary>
  public void SetParts(sbyte[] indices, Color32[] colors) {
    if (_partSpriteRenderers == null) {
      _partSpriteRenderers = transform.GetComponentsInChildren<SpriteRenderer>();
    }

    int length = _partSpriteRenderers.Length;

    if (indices != null && indices.Length == length && (colors != null && colors.Length == length)) {
      for (int i = 1; i < length; i++) {
        Sprite sprite = null;
        if (indices[i] >= 0) {
          sprite = CharacterFactory.GetSprite((CharacterRigPart)i, indices[i]);
        }
        _partSpriteRenderers[i].sprite = sprite;
        _partSpriteRenderers[i].color = colors[i];
      }
    }
  }

  /// <summary>
  /// Gives the same per-renderer layout that Save writes, so the result can be passed back to
  /// SetParts.
  /// </summary>
  public sbyte[] GetIndices() {
    sbyte[] indices = new sbyte[_partSpriteRenderers.Length];
    for (int i = 0; i < _partSpriteRenderers.Length; i++) {
      indices[i] = CharacterFactory.GetIndex(_partSpriteRenderers[i].sprite);
    }
    return indices;
  }

  public Color32[] GetColors() {
    Color32[] colors = new Color32[_partSpriteRenderers.Length];
    for (int i = 0; i < _partSpriteRenderers.Length; i++) {
      colors[i] = _partSpriteRenderers[i].color;
    }
    return colors;
  }

}
