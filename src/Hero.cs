using System.IO;
using UnityEngine;

/// <summary>
/// A human character: a town owner, a mate or the player. It keeps a variant for its head, nose,
/// hair and beard and shows them as it grows up and ages, a year at a time.
/// </summary>
public class Hero : Character {
  // The ages at which Adult, Midlife, Elderly, Sage and Ancient begin.
  private static readonly int[] _lifeStageAges = { 16, 30, 45, 60, 75 };

  private int[] _variantIndices;
  private LifeStage _shownLifeStage;

  public Loot MateRequirement {
    get;
    set;
  }

  public int MateStartYear {
    get;
    set;
  }

  public LifeStage CurrentLifeStage {
    get {
      int stage = 0;
      while (stage < _lifeStageAges.Length && Life.Age >= _lifeStageAges[stage]) {
        stage++;
      }
      return (LifeStage)stage;
    }
  }

  protected override void Awake() {
    base.Awake();
    _variantIndices = new int[System.Enum.GetValues(typeof(CharacterRigPart)).Length];
    for (int i = 0; i < _variantIndices.Length; i++) {
      _variantIndices[i] = -1;
    }
    GameManager.Instance.YearChanged += OnYearChanged;
  }

  private void OnEnable() {
    ShowLifeStage(CurrentLifeStage);
  }

  private void OnDestroy() {
    if (GameManager.Instance != null) {
      GameManager.Instance.YearChanged -= OnYearChanged;
    }
  }

  private void OnYearChanged(int currentYear) {
    if (CurrentLifeStage != _shownLifeStage) {
      ShowLifeStage(CurrentLifeStage);
    }
  }

  /// <summary>
  /// The beard variant is an index among all beard sprites and shows from adulthood on; hair keeps
  /// its child sprite until then.
  /// </summary>
  private void ShowLifeStage(LifeStage stage) {
    _shownLifeStage = stage;

    CharacterRigPart[] parts = { CharacterRigPart.Head, CharacterRigPart.Nose, CharacterRigPart.Hair };
    for (int i = 0; i < parts.Length; i++) {
      int variantIndex = _variantIndices[(int)parts[i]];
      if (variantIndex >= 0 && (parts[i] != CharacterRigPart.Hair || stage != LifeStage.Child)) {
        Sprite sprite = CharacterFactory.FindLifeStageSprite(parts[i], Gender, stage, variantIndex);
        if (sprite != null) {
          Rig.SetPart(parts[i], sprite);
        }
      }
    }

    int beardIndex = _variantIndices[(int)CharacterRigPart.Facial_Hair];
    if (beardIndex >= 0) {
      Rig.SetPart(CharacterRigPart.Facial_Hair, stage == LifeStage.Child ? null : CharacterFactory.GetSprite(CharacterRigPart.Facial_Hair, beardIndex));
    }
  }

  public void SetVariantIndex(CharacterRigPart part, int variantIndex) {
    _variantIndices[(int)part] = variantIndex;
  }

  /// <summary>
  /// A money requirement is lowered by the player's shop discount.
  /// </summary>
  public Loot GetMateRequirement(Player player) {
    Loot requirement = MateRequirement;
    StatBonus statBonus = MateRequirement as StatBonus;

    if (statBonus != null && statBonus.Type == StatBonusType.Money && player.Abilities.ShopDiscount > 0f) {
      requirement = LootFactory.Create(StatBonusType.Money, Mathf.RoundToInt(statBonus.Value * (1f - player.Abilities.ShopDiscount)));
    }
    return requirement;
  }

  /// <summary>
  /// Writes what a town keeps of a mate; Load reads the same order.
  /// </summary>
  public void Save(BinaryWriter writer) {
    writer.Write(Name);
    writer.Write((byte)Gender);
    Rig.Save(writer);
    for (int i = 0; i < _variantIndices.Length; i++) {
      writer.Write((sbyte)_variantIndices[i]);
    }

    writer.Write(Strength);
    writer.Write(Damage);
    writer.Write(Armor);
    writer.Write(Money);
    writer.Write(Fame);
    writer.Write(Life.BirthYear);
    writer.Write(Life.Immortal);
    writer.Write(Life.Lifespan);

    writer.Write((byte)MateDifficulty);
    writer.Write(MateStartYear);
    LootFactory.Save(MateRequirement, writer);
    for (int i = 0; i < Equipment.Length; i++) {
      LootFactory.Save(Equipment[i], writer);
    }
  }

  public void Load(BinaryReader reader) {
    MarkInitialized();
    Name = reader.ReadString();
    Gender = (Gender)reader.ReadByte();
    Rig.Load(reader);
    for (int i = 0; i < _variantIndices.Length; i++) {
      _variantIndices[i] = reader.ReadSByte();
    }

    Strength = reader.ReadInt32();
    Damage = reader.ReadInt32();
    Armor = reader.ReadInt32();
    Money = reader.ReadInt32();
    Fame = reader.ReadInt32();
    Life.BirthYear = reader.ReadInt32();
    Life.Immortal = reader.ReadBoolean();
    Life.Lifespan = reader.ReadInt32();
    _shownLifeStage = CurrentLifeStage;

    MateDifficulty = reader.ReadByte();
    MateStartYear = reader.ReadInt32();
    MateRequirement = LootFactory.Load(reader);
    for (int i = 0; i < Equipment.Length; i++) {
      SetEquipment(i, LootFactory.Load(reader) as Equipment);
    }
  }
}
