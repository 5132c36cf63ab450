/// <summary>
/// A character's ability modifiers, summed over the equipment it carries. NodeDamageValue is set on
/// the character directly and is left alone by Refresh.
/// </summary>
public class Abilities {
  public float StealPercent;
  public int LifeStealValue;
  public float ShopDiscount;
  public bool WalkOnRocks;
  public float CombatRunFameDiscount;
  public float CombatWinFameBonus;
  public float CombatKillFameBonus;
  public int NodeDamageValue;

  public void Refresh(Equipment[] equipment) {
    StealPercent = 0f;
    LifeStealValue = 0;
    ShopDiscount = 0f;
    WalkOnRocks = false;
    CombatRunFameDiscount = 0f;
    CombatWinFameBonus = 0f;
    CombatKillFameBonus = 0f;

    for (int i = 0; i < equipment.Length; i++) {
      if (equipment[i] != null) {
        StealPercent += equipment[i].StealPercent;
        LifeStealValue += equipment[i].LifeStealValue;
        ShopDiscount += equipment[i].ShopDiscount;
        WalkOnRocks = WalkOnRocks || equipment[i].WalkOnRocks;
        CombatRunFameDiscount += equipment[i].CombatRunFameDiscount;
        CombatWinFameBonus += equipment[i].CombatWinFameBonus;
        CombatKillFameBonus += equipment[i].CombatKillFameBonus;
      }
    }
  }
}
