using System.Collections;
using UnityEngine;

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
  /// Puts the trait into a free trait slot, or in place of the weaker (cheaper) of the two carried.
  /// </summary>
  public Coroutine ChooseTraitToReplace(Equipment trait) {
    return StartCoroutine(DoChooseTraitToReplace(trait));
  }

  private IEnumerator DoChooseTraitToReplace(Equipment trait) {
    int index = GetAvailableLootIndex(trait);
    if (index < 0) {
      index = Trait1.Price <= Trait2.Price ? Trait1Slot : Trait2Slot;
    }
    SetEquipment(index, trait);
    yield break;
  }
}
