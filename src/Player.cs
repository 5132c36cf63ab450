using System.Collections;
using UnityEngine;
using I2.Loc;

/// <summary>
/// The hero the player controls. Each new generation starts again from the strength, damage, armor
/// and lifespan the player began with, while fame, money and items carry on.
/// </summary>
public class Player : Hero {
  private int _startStrength;
  private int _startDamage;
  private int _startArmor;
  private int _startLifespan;

  public Town HomeTown {
    get;
    set;
  }

  protected override void Awake() {
    base.Awake();
    _startStrength = Strength;
    _startDamage = Damage;
    _startArmor = Armor;
    _startLifespan = Life.Lifespan;
  }

  public void Reset() {
    Strength = _startStrength;
    Damage = _startDamage;
    Armor = _startArmor;
    Life.Initialize(_startLifespan, 0);
  }

  /// <summary>
  /// The child's skin and hair colours fall somewhere between those of its parents.
  /// </summary>
  public void BlendGenes(Hero parent1, Hero parent2) {
    Rig.SkinColor = Color.Lerp(parent1.Rig.SkinColor, parent2.Rig.SkinColor, Random.value);
    HairColor = Color.Lerp(parent1.Rig.HairColor, parent2.Rig.HairColor, Random.value);
  }

  /// <summary>
  /// Puts the trait into a free trait slot; with both full, a message box waits for the player to
  /// pick the carried trait it replaces. The wait goes on frame by frame, so also at timeScale 0.
  /// </summary>
  public Coroutine ChooseTraitToReplace(Equipment trait) {
    return StartCoroutine(DoChooseTraitToReplace(trait));
  }

  private IEnumerator DoChooseTraitToReplace(Equipment trait) {
    int index = GetAvailableLootIndex(trait);
    if (index < 0) {
      string message = string.Format(ScriptLocalization.Get("Replace Trait Message"), trait.GetName(), Trait1.GetName(), Trait2.GetName());
      MessageBox.ShowTraitChoice(ScriptLocalization.Get("Replace Trait"), message, trait, Trait1, Trait2, option => index = option == 0 ? Trait1Slot : Trait2Slot);
      while (index < 0) {
        yield return null;
      }
    }
    SetEquipment(index, trait);
  }
}
