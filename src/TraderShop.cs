/*
 * Turns each of the player's two items into an offer of money for that item; Items and Prices are
 * parallel lists, the money at index i costing the player's item at index i.
 */
using UnityEngine;

/** Type: Shop
  * A shop which allows the player to trade an equipment item. 
  */
public class TraderShop : Shop {
    public override void PlayerEnters()
    {
        Items.Clear();
        Prices.Clear();
	    if (_player.Item1 != null) {
		    // Half price plus half price × ShopDiscount, rounded; e.g. price 1000, discount 0.2
		    // gives 600.
		    Items.Add(LootFactory.Create(StatBonusType.Money, Mathf.RoundToInt(_player.Item1.Price / 2f + _player.Item1.Price / 2f * _player.Abilities.ShopDiscount)));
		    Prices.Add(_player.Item1);
	    }
	    if (_player.Item2 != null) {
		    Items.Add(LootFactory.Create(StatBonusType.Money, Mathf.RoundToInt(_player.Item2.Price / 2f + _player.Item2.Price / 2f * _player.Abilities.ShopDiscount)));
		    Prices.Add(_player.Item2);
	    }

        base.PlayerEnters();
    }

	public override string GetName() {
		return GetTypeName();
	}
}
