/*
 * Static factory that instantiates character prefabs loaded from Resources and dresses their rigs
 * with sprites from one CharacterSkin asset. Sprites are chosen by name prefix: character type,
 * gender or life stage. The static constructor also maps every sprite to its position inside its
 * part's array. CharacterRig saves sprites through GetIndex and restores them through
 * GetSprite(part, index). Skin and hair colours are random HSV values.
 */
using System.Collections.Generic;
using UnityEngine;

public static class CharacterFactory {
  private static CharacterSkin _allParts;
  private static GameObject _heroPrefab;
  private static GameObject _fodderPrefab;
  private static GameObject _spiritMatePrefab;
  private static GameObject _thunderstormPrefab;
  private static GameObject _robotPrefab;
  /// <summary>
  /// Order in which RandomizeCharacter visits parts. Front parts and the waist are not listed
  /// because SetMatchingParts sets them together with their back counterparts.
  /// </summary>
  private static CharacterRigPart[] _parts;
  /// <summary>
  /// The value is the sprite's position within its own part's array, so sprites of different parts
  /// can share an index.
  /// </summary>
  private static Dictionary<Sprite, sbyte> _spriteIndices;

  static CharacterFactory() {
    _parts = new CharacterRigPart[] { CharacterRigPart.Arm_Back,
                                      CharacterRigPart.Elbow_Back,
                                      CharacterRigPart.Hair_Back,
                                      CharacterRigPart.Leg_Back,
                                      CharacterRigPart.Torso,
                                      CharacterRigPart.Head,
                                      CharacterRigPart.Face_Markings,
                                      CharacterRigPart.Facial_Hair,
                                      CharacterRigPart.Eyes_Neutral,
                                      CharacterRigPart.Mouth_Neutral,
                                      CharacterRigPart.Nose,
                                      CharacterRigPart.Hair,
                                      CharacterRigPart.Ear};

    _allParts = Resources.Load<CharacterSkin>("AllCharacterParts");
    _heroPrefab = Resources.Load<GameObject>("Hero");
    _fodderPrefab = Resources.Load<GameObject>("Fodder");
    _spiritMatePrefab = Resources.Load<GameObject>("SpiritMate");
    _thunderstormPrefab = Resources.Load<GameObject>("Thunderstorm");
    _robotPrefab = Resources.Load<GameObject>("RobotFodder");

    _spriteIndices = new Dictionary<Sprite, sbyte>();
    // Walks the enum by integer position, 0 up to the value count minus one, and skips parts with
    // no sprite array.
    for(int i=0; i<System.Enum.GetValues(typeof(CharacterRigPart)).Length;i++) {
      Sprite[] sprites = _allParts.GetPartSprites((CharacterRigPart)i);
      if (sprites != null) {
        for (sbyte j = 0; j < sprites.Length; ++j) {
          _spriteIndices.Add(sprites[j], j);
        }
      }
    }
  }

  /// <summary>
  /// Returns the part's sprites whose names start with the prefix, in skin-array order. The list is
  /// empty when the part has no sprites or none match.
  /// </summary>
  private static List<Sprite> FindSprites(CharacterRigPart part, string spritePrefix) {
    List<Sprite> sprites = new List<Sprite>();

    Sprite[] partSprites = _allParts.GetPartSprites(part);
    if (partSprites != null && partSprites.Length > 0) {
      for (int i = 0; i < partSprites.Length; i++) {
        if (partSprites[i].name.StartsWith(spritePrefix)) {
          sprites.Add(partSprites[i]);
        }
      }
    }

    return sprites;
  }

  public static Hero CreateHero(CharacterType type = CharacterType.All, bool randomize = true) {
    Hero hero = GameObject.Instantiate(_heroPrefab).GetComponent<Hero>();

    // With randomize false the hero keeps the prefab's look.
    if (randomize) {
      RandomizeCharacter(hero, type);
    }

    return hero;
  }

  public static Hero CreateHero(Gender gender, CharacterType type = CharacterType.All, bool randomize = true) {
    Hero hero = GameObject.Instantiate(_heroPrefab).GetComponent<Hero>();

    if (randomize) {
      RandomizeCharacter(hero, gender, type);
    }

    return hero;
  }

  /// <summary>
  /// Robot fodder comes from a separate prefab and gets NodeDamageValue 10. Every fodder is
  /// randomized and flagged IsFodder.
  /// </summary>
  public static Character CreateFodder(CharacterType type = CharacterType.All, int strength = 1) {
    Character fodder;
    if (type == CharacterType.Robot) {
      fodder = GameObject.Instantiate(_robotPrefab).GetComponent<Character>();
      fodder.Abilities.NodeDamageValue = 10;
    }
    else {
      fodder = GameObject.Instantiate(_fodderPrefab).GetComponent<Character>();
    }
    
    // The integer Random.Range excludes 6, so strength 1 yields 1 to 6.
    fodder.Strength = strength+UnityEngine.Random.Range(0, 6);
    RandomizeCharacter(fodder, type);
    fodder.IsFodder = true;

    return fodder;
  }

  /// <summary>
  /// Not randomized. Strength gets the same 0–5 bonus as fodder, and the mate is made immortal.
  /// </summary>
  public static Hero CreateSpiritMate(CharacterType type, int strength = 1) {
    Hero spiritMate = GameObject.Instantiate(_spiritMatePrefab).GetComponent<Hero>();
    spiritMate.Strength = strength+UnityEngine.Random.Range(0, 6);
    spiritMate.Life.Immortal = true;

    return spiritMate;
  }

  public static Character CreateThunderstorm() {
    Character thunderstorm = GameObject.Instantiate(_thunderstormPrefab).GetComponent<Character>();

    //set stats
    thunderstorm.Strength = 0;
    thunderstorm.Damage = 5;
    thunderstorm.Life.Immortal = true;

    return thunderstorm;
  }

  public static void RandomizeCharacter(Character character, CharacterType characterType = CharacterType.All) {
    // Integer Range(0, 2) returns 0 or 1, the first two Gender values.
    Gender randomGender = (Gender)Random.Range(0, 2);
    RandomizeCharacter(character, randomGender, characterType);
  }

  public static void RandomizeCharacter(Character character, Gender gender, CharacterType characterType = CharacterType.All) {
    Hero hero = character as Hero;

    // The lowercased enum name, for example "robot" for CharacterType.Robot.
    string spritePrefix = characterType.ToString().ToLower();
    character.Gender = gender;

    List<Sprite> sprites = null;
    string usePrefix = spritePrefix;
    string genderPrefix = character.Gender.ToString().ToLower();

    for (int i = 0; i < _parts.Length; i++) {
      CharacterRigPart part = _parts[i];

      usePrefix = spritePrefix;
      int variantIndex = -1;
      // Only CharacterType.All swaps in gender- or age-specific prefixes. Every other type uses
      // its type prefix for all parts.
      if (characterType == CharacterType.All) {
        switch (part) {
        case CharacterRigPart.Torso:
          usePrefix = genderPrefix;
          break;
        case CharacterRigPart.Hair:
          // Roughly two thirds of the time hair uses the gender prefix; otherwise it keeps the
          // type prefix.
          if (Random.value > 0.333333333f) {
            usePrefix = genderPrefix;
          }
          break;
        case CharacterRigPart.Head:
          usePrefix = "adult_" + genderPrefix;
          break;
        case CharacterRigPart.Nose:
          usePrefix = "adult";
          break;
        case CharacterRigPart.Hair_Back:
        case CharacterRigPart.Eyes_Neutral:
        case CharacterRigPart.Mouth_Neutral:
          // Females get the gender prefix about half the time for these parts; males always keep
          // the type prefix.
          if (character.Gender == Gender.Female && Random.value > 0.5f) {
            usePrefix = genderPrefix;
          }
          break;
        case CharacterRigPart.Facial_Hair:
          if (character.Gender == Gender.Male) {
            usePrefix = genderPrefix;
          }
          break;
        }
      }

      switch (part) {
      case CharacterRigPart.Arm_Back:
        // Passing several parts makes them share one variant index, so front and back pieces
        // match.
        SetMatchingParts(character.Rig, usePrefix, CharacterRigPart.Arm_Back, CharacterRigPart.Arm_Front);
        break;
      case CharacterRigPart.Elbow_Back:
        SetMatchingParts(character.Rig, usePrefix, CharacterRigPart.Elbow_Back, CharacterRigPart.Elbow_Front);
        break;
      case CharacterRigPart.Hair_Back:
        // If the roll fails, no SetPart call is made and the rig keeps the sprite it already had.
        if (character.Gender == Gender.Male) {
          //1 in 7 chance
          if (Random.value < (1 / 7f)) {
            SetMatchingParts(character.Rig, usePrefix, CharacterRigPart.Hair_Back);
          }
        }
        else {
          //5 in 6 chance
          if (Random.value > (1 / 6f)) {
            SetMatchingParts(character.Rig, usePrefix, CharacterRigPart.Hair_Back);
          }
        }
        break;
      case CharacterRigPart.Leg_Back:
        SetMatchingParts(character.Rig, usePrefix, CharacterRigPart.Leg_Back, CharacterRigPart.Leg_Front, CharacterRigPart.Waist);
        break;

      case CharacterRigPart.Head:
      case CharacterRigPart.Nose:
      case CharacterRigPart.Hair:
        // For heroes of type All, the stored variant is a position in the gender/adult-filtered
        // list, not a GetIndex value. Head and Hair are then drawn from "child" sprites; Nose
        // keeps the adult prefix.
        if (hero != null && (characterType == CharacterType.All)) {
          sprites = FindSprites(part, usePrefix);
          variantIndex = Random.Range(0, sprites.Count);
          hero.SetVariantIndex(part, variantIndex);
          if (part != CharacterRigPart.Nose) {
            usePrefix = "child";
          }
        }
        // SetMatchingParts draws its own random variant, independent of the index stored on the
        // hero above.
        SetMatchingParts(character.Rig, usePrefix, part);
        break;

      case CharacterRigPart.Face_Markings:
        // One in eight characters get a tattoo; otherwise the part is left as it was.
        if (Random.value < (1 / 8f)) {
          usePrefix = "tattoo";
          SetMatchingParts(character.Rig, usePrefix, part);
        }
        break;

      case CharacterRigPart.Facial_Hair:
        // Males pass with probability 6/7 and start with the part cleared. A hero of type All only
        // records a variant, as the sprite's full-array index from GetIndex, and its rig sprite
        // stays null. Other characters get a sprite set.
        if (character.Gender == Gender.Male && Random.value > 1 / 7f) {
          character.Rig.SetPart(CharacterRigPart.Facial_Hair, (Sprite)null);
          if (hero != null && (characterType == CharacterType.All)) {
            sprites = FindSprites(part, usePrefix);
            variantIndex = Random.Range(0, sprites.Count);
            hero.SetVariantIndex(part, GetIndex(sprites[variantIndex]));
          }
          else {
            SetMatchingParts(character.Rig, usePrefix, part);
          }
          
        }
        else {
          character.Rig.SetPart(CharacterRigPart.Facial_Hair, (Sprite)null);
        }
        break;

      //skip random sprite
      case CharacterRigPart.Item_Back:
      case CharacterRigPart.Armor:
      case CharacterRigPart.Headwear:
      case CharacterRigPart.Item_Front:
        break;

      //common
      default:
        SetMatchingParts(character.Rig, usePrefix, part);
        break;
      }
    }

    // By the end of the loop, usePrefix holds the value set for the last part, Ear. No case
    // changes it, so it equals the type prefix.
    if (characterType == CharacterType.All || characterType == CharacterType.Troll || characterType == CharacterType.Spirit || characterType == CharacterType.Shadow) {
      character.Rig.BlinkingOn = true;

      //get blink sprites
      List<Sprite> candidates = new List<Sprite>();
      Sprite[] allSprites = _allParts.Eyes_Closed;
      if (allSprites != null && allSprites.Length > 0) {
        for (int j = 0; j < allSprites.Length; j++) {
          if (allSprites[j].name.StartsWith(usePrefix)) {
            candidates.Add(allSprites[j]);
          }
        }
      }

      // When no candidate matches, closedIndex is 0 and not below Count, so the closed eyes are
      // left alone.
      int closedIndex = Random.Range(0, candidates.Count);
      if (closedIndex < candidates.Count) {
        character.Rig.SetPart(CharacterRigPart.Eyes_Closed, candidates[closedIndex]);
      }
    }
    else {
      character.Rig.BlinkingOn = false;
    }

    // Other types keep the prefab's colours.
    if (characterType == CharacterType.All) {
      character.Rig.SkinColor = RandomSkinColor();
      character.HairColor = RandomHairColor();
    }
    
  }

  /// <summary>
  /// Draws one variant index from the first part's matches and reuses it for the rest. A part with
  /// fewer matches than that index gets a null sprite. If the first part has no matches, Range(0,
  /// 0) gives 0, which is not below a count of 0, so every listed part is cleared.
  /// </summary>
  private static void SetMatchingParts(CharacterRig rig, string spritePrefix, params CharacterRigPart[] parts) {
    List<Sprite> sprites;
    int variantIndex=-1;
    for (int i = 0; i < parts.Length; ++i) {
      sprites = FindSprites(parts[i], spritePrefix);
      if (variantIndex < 0) {
        variantIndex = Random.Range(0, sprites.Count);
      }
      if (variantIndex < sprites.Count) {
        rig.SetPart(parts[i], sprites[variantIndex]);
      }
      else {
        rig.SetPart(parts[i], (Sprite)null);
      }
    }
  }

  /// <summary>
  /// Exact name match; returns null when no sprite has that name.
  /// </summary>
  private static Sprite GetSprite(CharacterRigPart part, string name) {
    Sprite result = null;
    Sprite[] sprites = _allParts.GetPartSprites(part);

    if (sprites != null) {
      for(int i=0; i<sprites.Length; ++i) {
        if (sprites[i].name == name) {
          result = sprites[i];
          break;
        }
      }
    }
    return result;
  }

  public static Sprite GetSprite(CharacterRigPart part, int index) {
    Sprite result = null;
    Sprite[] sprites = _allParts.GetPartSprites(part);

    if (sprites != null) {
      // The index is clamped, so 9 with four sprites reads sprite 3, and a negative index reads
      // sprite 0.
      index = Mathf.Clamp(index, 0, sprites.Length-1);
      result = sprites[index];
    }
    return result;
  }

  /// <summary>
  /// Returns -1 for a null or unmapped sprite; SetParts treats negative indices as no sprite.
  /// </summary>
  public static sbyte GetIndex(Sprite sprite) {
    sbyte result = -1;

    if (sprite != null && _spriteIndices.ContainsKey(sprite)) {
      result = _spriteIndices[sprite];
    }
    return result;
  }

  /// <summary>
  /// Builds a sprite name from life stage, gender and a one-based number. For example Head, Female,
  /// Adult and index 0 give "adult_female_1". Midlife shares the adult prefix, and Elderly, Sage
  /// and any other stage use the elder prefix.
  /// </summary>
  public static Sprite FindLifeStageSprite(CharacterRigPart part, Gender gender, LifeStage lifeStage, int index) {
    string lifeStagePrefix;
    switch (lifeStage) {
      case LifeStage.Child:
        lifeStagePrefix = "child_";
        break;
      case LifeStage.Adult:
      case LifeStage.Midlife:
        lifeStagePrefix = "adult_";
        break;
      case LifeStage.Elderly:
      case LifeStage.Sage:
      default:
        lifeStagePrefix = "elder_";
        break;
    }
    string genderPrefix = gender.ToString().ToLower() + "_";
    index++;// names start with 1, but index starts with 0

    //get appropriate sprites
    string spriteName = string.Empty;
    switch (part) {
    case CharacterRigPart.Nose:
      spriteName = lifeStagePrefix + index;
      break;
    case CharacterRigPart.Hair:
      spriteName = genderPrefix + index;
      break;
    case CharacterRigPart.Head:
      spriteName = lifeStagePrefix + genderPrefix + index;
      break;
    }
    return GetSprite(part, spriteName);
  }

  /// <summary>
  /// Any hue, with saturation 0.5–0.8 and value 0.4–0.8. Hair below allows saturation from 0.2.
  /// </summary>
  public static Color RandomSkinColor() {
    return Random.ColorHSV(0f, 1f, 0.5f, 0.8f, 0.4f, 0.8f);
  }

  public static Color RandomHairColor() {
    return Random.ColorHSV(0f, 1f, 0.2f, 0.8f, 0.4f, 0.8f);
  }
}
