/*
 * Tests shops, the trader and building through key and button presses on a seeded game. P is the
 * harness's current player, and PlaceBeside puts a node of a given type at a grid offset from the
 * hero's cell. SetMoney first removes all the hero's money, then gives exactly the wanted amount,
 * so price checks have exact numbers whatever the hero held. Most tests place a node east of the
 * home town and move onto it with the right arrow.
 */
using UnityEngine;
using Xunit;

public class ShopAndBuildTests
{
	static Player P { get { return GameHarness.Player; } }

	/// <summary>
	/// Offset (1, 0) is the cell the right arrow moves the hero to.
	/// </summary>
	static Node PlaceBeside(int dx, int dy, NodeType type)
	{
		Coords c = P.WorldAreaCoords;
		return P.HostWorldArea.PlaceNode(type, c.x + dx, c.y + dy);
	}

	static void SetMoney(int money)
	{
		P.RemoveLoot(LootFactory.Create(StatBonusType.Money, P.Money));
		P.ReceiveLoot(LootFactory.Create(StatBonusType.Money, money));
	}

	[Fact]
	public void ShopSellsAnItemForItsPriceAndIsLeftByTheExitSign()
	{
		using (new GameHarness(seed: 5))
		{
			Shop shop = (Shop)PlaceBeside(1, 0, NodeType.Shop);
			GameHarness.Key(KeyCode.RightArrow);
			SetMoney(3000);
			GameHarness.Press("EnterButton");
			Assert.True(GameHarness.Game.EventView.Active);
			Assert.Contains("ShopTitleText: \"" + shop.GetTypeName() + "\"", GameHarness.Screen);
			// Prices and Items share indexes, and the button Item2 shows index 1.
			int price = ((StatBonus)shop.Prices[1]).Value;
			Assert.Contains("Item2/PriceIcon/Text: \"" + price + "\"", GameHarness.Screen);

			Equipment item = (Equipment)shop.Items[1];
			// The first press selects the item and the second buys it.
			GameHarness.Press("Item2");
			GameHarness.Press("Item2");
			// Buying takes exactly the price: with 3000 gold and a price of 800, 2200 remains.
			Assert.Equal(3000 - price, P.Money);
			Assert.Same(item, P.Item1);
			Assert.Null(shop.Items[1]);

			GameHarness.Press("ExitSign");
			Assert.False(GameHarness.Game.EventView.Active);
		}
	}

	[Fact]
	public void ShopRefusesWithoutMoneyOrWithFullHands()
	{
		using (new GameHarness(seed: 5))
		{
			Shop shop = (Shop)PlaceBeside(1, 0, NodeType.Shop);
			GameHarness.Key(KeyCode.RightArrow);
			SetMoney(100);
			GameHarness.Press("EnterButton");
			GameHarness.Press("Item3");
			GameHarness.Press("Item3");
			int price = ((StatBonus)shop.Prices[2]).Value;
			string screen = GameHarness.Screen;
			Assert.Contains("Title: \"Not Enough Money\"", screen);
			Assert.Contains("You have 100 gold, but this costs " + price, screen);
			Assert.DoesNotContain("{", screen);
			Assert.DoesNotContain("Sprite", screen);
			Assert.Equal(100, P.Money);
			Assert.NotNull(shop.Items[2]);

			// With plenty of money the hero's hands are filled by a book and a pickaxe; after the
			// wait, one press on the still-selected Item3 tries the purchase again.
			SetMoney(10000);
			P.ReceiveLoot(LootFactory.Create(EquipmentType.Book1));
			P.ReceiveLoot(LootFactory.Create(EquipmentType.Pickaxe));
			GameHarness.Wait(3f);
			GameHarness.Press("Item3");
			Assert.Contains("Title: \"Hands Full\"", GameHarness.Screen);
			// A refusal for full hands costs nothing and leaves the item in the shop.
			Assert.Equal(10000, P.Money);
			Assert.NotNull(shop.Items[2]);
		}
	}

	[Fact]
	public void TraderPaysHalfThePricePlusTheDiscountShare()
	{
		using (new GameHarness(seed: 5))
		{
			PlaceBeside(1, 0, NodeType.TraderShop);
			GameHarness.Key(KeyCode.RightArrow);
			SetMoney(0);
			P.ReceiveLoot(LootFactory.Create(EquipmentType.Haggler));
			// Money is 0 first, so the final balance equals the payout alone; Item1 is what is
			// sold.
			P.ReceiveLoot(LootFactory.Create(EquipmentType.Book1));
			int price = P.Item1.Price;
			// Half the price plus 20% of that half, rounded: a price of 100 pays 50 + 10 = 60.
			int payout = Mathf.RoundToInt(price / 2f + price / 2f * 0.2f);
			GameHarness.Press("EnterButton");
			Assert.Contains("Item1/Icon/Text: \"" + payout + "\"", GameHarness.Screen);
			Assert.Contains("SelectorArrow/Text: \"Sell\"", GameHarness.Screen);
			GameHarness.Press("Item1");
			Assert.Equal(payout, P.Money);
			Assert.Null(P.Item1);
		}
	}

	[Fact]
	public void BuildBarBuildsTheFirstGenerationsImprovementsForTheirPrice()
	{
		using (new GameHarness(seed: 5))
		{
			Town town = (Town)P.HostNode;
			Coords at = P.WorldAreaCoords + new Coords(1, 0);
			PlaceBeside(1, 0, NodeType.BuildLocation);
			TownType before = town.TownType;
			GameHarness.Key(KeyCode.RightArrow);
			// At the first generation the build bar offers the farm at 500 and no tavern.
			Assert.Contains("BuildButtons/Farm/PriceText: \"500\"", GameHarness.Screen);
			Assert.DoesNotContain("BuildButtons/Tavern", GameHarness.Screen);

			// One gold short: the press fails, the hero stays on the build location and the money
			// message shows.
			SetMoney(499);
			GameHarness.Press("Farm");
			Assert.IsType<BuildLocation>(P.HostNode);
			Assert.Contains("Title: \"Not Enough Money\"", GameHarness.Screen);

			SetMoney(500);
			GameHarness.Press("Farm");
			Node farm = P.HostWorldArea.GetNodeAt(at);
			Assert.Equal(NodeType.Farm, farm.type);
			Assert.Same(farm, P.HostNode);
			Assert.Equal(0, P.Money);
			// A new farm starts with 100 years of remaining life.
			Assert.Equal(100, farm.GetComponent<LifespanTracker>().RemainingLife);
			// An adjacent improvement changes the town's type.
			Assert.NotEqual(before, town.TownType);
		}
	}

	[Fact]
	public void WornOutImprovementTurnsBackIntoABuildLocation()
	{
		using (new GameHarness(seed: 5))
		{
			Town town = (Town)P.HostNode;
			TownType before = town.TownType;
			Node farm = PlaceBeside(1, 0, NodeType.Farm);
			Assert.NotEqual(before, town.TownType);
			LifespanTracker life = farm.GetComponent<LifespanTracker>();
			// Lifespan one past age, so the next turn wears the farm out.
			life.Lifespan = life.Age + 1;
			GameHarness.Key(KeyCode.Space);
			Assert.Equal(NodeType.BuildLocation, P.HostWorldArea.GetNodeAt(P.WorldAreaCoords + new Coords(1, 0)).type);
			// Losing the farm returns the town to the type it had before.
			Assert.Equal(before, town.TownType);
		}
	}

	[Fact]
	public void ThreeFarmsMakeARanchWithItsNameTributeAndTraits()
	{
		using (new GameHarness(seed: 5))
		{
			Town town = (Town)P.HostNode;
			PlaceBeside(1, 0, NodeType.Farm);
			PlaceBeside(0, 1, NodeType.Farm);
			PlaceBeside(0, -1, NodeType.Farm);
			PlaceBeside(-1, 0, NodeType.Temple);
			// Three farms around the home town, with a temple on the fourth side, make it a Ranch.
			Assert.Equal("Ranch", town.GetName());

			GameHarness.Press("EnterButton");
			GameHarness.Press("Building");
			string screen = GameHarness.Screen;
			Assert.Contains("TitleText: \"Ranch", screen);
			// The Ranch's tribute value and period as shown in the town info.
			Assert.Contains("Tribute Icon/Value: \"700\"", screen);
			Assert.Contains("Tribute Text: \"Pays a tribute every 6 years.\"", screen);
			Transform traits = GameHarness.Game.EventView.GetComponentInChildren<TownInfoView>().transform.Find("TraitsBack");
			int shown = 0;
			// Counts active trait icons; the total must equal the town type's trait count, so
			// unused icons are hidden.
			for (int i = 0; i < traits.childCount; i++)
				shown += traits.GetChild(i).gameObject.activeSelf ? 1 : 0;
			Assert.Equal(town.TownType.Traits.Length, shown);
		}
	}
}
