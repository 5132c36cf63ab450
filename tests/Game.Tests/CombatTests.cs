/*
 * Drives combat and forest encounters end to end through the game harness. Each test builds a
 * fresh game in a using block, gives the hero loot, and places a foe or node. It then starts the
 * encounter with a key, a button press or a direct StartEvent call and advances time with Wait.
 * Finally it checks the model and the rendered screen text. AddFodder and Combat read the
 * harness's static Player and Game, so they are only called inside that using block.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CombatTests
{
	/// <summary>
	/// Creates a fodder of any character type with a fixed strength and puts it on the hero's row,
	/// dx cells along x. With the default dx of 0 it shares the hero's node, which is how the
	/// Space-driven fights below find their foe.
	/// </summary>
	static Character AddFodder(int strength, int dx = 0)
	{
		Player p = GameHarness.Player;
		Character fodder = CharacterFactory.CreateFodder(CharacterType.All, 0);
		fodder.Strength = strength;
		p.HostWorldArea.AddCharacter(fodder, p.WorldAreaCoords.x + dx, p.WorldAreaCoords.y);
		return fodder;
	}

	/// <summary>
	/// Casts the combat event out of the event view so a test can set ForcePlayerWin on it before
	/// attacking.
	/// </summary>
	static CombatEvent Combat { get { return (CombatEvent)GameHarness.Game.EventView.GetEvent(EventType.Combat); } }

	[Fact]
	public void BeatingABossKillsItAndPaysFameWithTheWinAndKillBonuses()
	{
		using (new GameHarness())
		{
			Player p = GameHarness.Player;
			p.ReceiveLoot(LootFactory.Create(StatBonusType.Strength, 100));
			p.ReceiveLoot(LootFactory.Create(StatBonusType.Damage, 100));
			p.ReceiveLoot(LootFactory.Create(EquipmentType.Book1));
			p.ReceiveLoot(LootFactory.Create(EquipmentType.Slayer1));
			// The boss is added on the hero's own cell, so the next Space opens combat against it.
			Character boss = p.HostWorldArea.CreateBoss();
			p.HostWorldArea.AddCharacter(boss, p.WorldAreaCoords.x, p.WorldAreaCoords.y);

			GameHarness.Key(KeyCode.Space);
			Assert.True(GameHarness.Game.EventView.Active);
			Assert.Contains("PlayerAction/ActionCallout/Text: \"0-105\"", GameHarness.Screen);
			Assert.Contains("PredictionText: \"Easy\"", GameHarness.Screen);
			Assert.DoesNotContain("SelectorArrow", GameHarness.Screen);

			// Forcing the win lets the fame check below use exact numbers instead of chance.
			Combat.ForcePlayerWin = true;
			GameHarness.Press("AttackButton");
			GameHarness.Wait(8);

			// Base fame is ten per point of boss strength plus 200, and two shares of that base,
			// 10% and 25%, are each rounded and added. For a boss strength of 50 that is 700 + 70
			// + 175 = 945.
			int fame = boss.Strength * 10 + 200;
			Assert.True(boss.Dead);
			Assert.DoesNotContain(boss, p.HostNode.Characters);
			Assert.False(GameHarness.Game.EventView.Active);
			Assert.Equal(fame + Mathf.RoundToInt(fame * 0.1f) + Mathf.RoundToInt(fame * 0.25f), p.Fame);
		}
	}

	[Fact]
	public void LosingCostsLifeAndMoneyToAThiefAndTheHeroFleesAndPlaysOn()
	{
		using (new GameHarness())
		{
			Player p = GameHarness.Player;
			// Removing a strength bonus equal to the current strength brings the hero to zero, so
			// against 100000 strength the loss is certain and the prediction reads Danger.
			p.RemoveLoot(LootFactory.Create(StatBonusType.Strength, p.Strength));
			p.ReceiveLoot(LootFactory.Create(StatBonusType.Money, 100));
			Character fodder = AddFodder(100000);
			fodder.Damage = 5;
			fodder.ReceiveLoot(LootFactory.Create(EquipmentType.Thief1));
			// Life and the fodder's money are captured before the fight because the asserts
			// compare against them.
			int life = p.Life.RemainingLife, money = fodder.Money;
			Node home = p.HostNode;

			GameHarness.Key(KeyCode.Space);
			Assert.Contains("PredictionText: \"Danger\"", GameHarness.Screen);
			GameHarness.Press("EnemyTarget");
			GameHarness.Wait(8);

			Assert.False(p.Dead);
			// The loss costs the fodder's 5 damage plus one more life, yet the hero survives.
			Assert.Equal(life - 5 - 1, p.Life.RemainingLife);
			// The Thief moves 10% of the hero's 100 money to the fodder, so 100 becomes 90 and the
			// fodder gains 10.
			Assert.Equal(90, p.Money);
			Assert.Equal(money + 10, fodder.Money);
			// The hero is pushed off the node while the fodder stays there, and play returns to a
			// started turn instead of ending.
			Assert.NotEqual(home, p.HostNode);
			Assert.Equal(home, fodder.HostNode);
			Assert.Equal(GameManager.GameState.TurnStarted, GameHarness.Game.State);
		}
	}

	[Fact]
	public void FleeingPaysTheDiscountedFameCostAndMovesTheHeroAway()
	{
		using (new GameHarness())
		{
			Player p = GameHarness.Player;
			p.ReceiveLoot(LootFactory.Create(StatBonusType.Fame, 155));
			p.ReceiveLoot(LootFactory.Create(EquipmentType.Map1));
			// A strength-1 fodder only provides something to flee from; the fight is never
			// entered.
			Character fodder = AddFodder(1);
			Node home = p.HostNode;

			GameHarness.Key(KeyCode.Space);
			// 10% of 155 floored is -16; the map's 25% discount makes it -12.
			Assert.Contains("FleeCostCallout/Text: \"-12\"", GameHarness.Screen);
			GameHarness.Press("ExitSign");
			GameHarness.Wait(3);

			// 155 fame minus the discounted flee cost of 12 leaves 143.
			Assert.Equal(143, p.Fame);
			Assert.NotEqual(home, p.HostNode);
			Assert.Equal(home, fodder.HostNode);
			Assert.False(GameHarness.Game.EventView.Active);
		}
	}

	[Fact]
	public void StrengthBuffsCountOnlyInTheirAreaAndTownOnlyOnesInTownForTheHero()
	{
		using (new GameHarness())
		{
			Player p = GameHarness.Player;
			Assert.IsType<ForestWorldArea>(p.HostWorldArea);
			Assert.IsAssignableFrom<Town>(p.HostNode);
			p.ReceiveLoot(LootFactory.Create(EquipmentType.Hunter));
			p.ReceiveLoot(LootFactory.Create(EquipmentType.Raider1));
			p.ReceiveLoot(LootFactory.Create(EquipmentType.Scepter));
			// The fodder stands on an empty node east of the hero, outside the forest town the
			// hero is in.
			p.HostWorldArea.PlaceNode(NodeType.Empty, p.WorldAreaCoords.x + 1, p.WorldAreaCoords.y);
			Character fodder = AddFodder(1, 1);
			fodder.ReceiveLoot(LootFactory.Create(EquipmentType.Chief));

			// StartEvent opens combat against the fodder directly, without a key press or a move.
			GameHarness.Game.EventView.StartEvent(EventType.Combat, fodder);
			GameHarness.Wait(2);

			string screen = GameHarness.Screen;
			// Hunter and Scepter must appear among the hero's buffs and Raider nowhere, while the
			// fodder's Chief must give no enemy buff row.
			Assert.Contains("Player Strength Buffs/BuffView(Clone)/NameText: \"Hunter\"", screen);
			Assert.Contains("Player Strength Buffs/BuffView(Clone)/NameText: \"Scepter\"", screen);
			Assert.DoesNotContain("Raider", screen);
			Assert.DoesNotContain("Enemy Strength Buffs/BuffView", screen);
		}
	}

	/// <summary>
	/// Only the enemy's strength varies against the hero's starting stats, so 2, 6 and 7 land on
	/// each side of the Caution band.
	/// </summary>
	[Theory]
	[InlineData(2, "Easy")]
	[InlineData(6, "Caution")]
	[InlineData(7, "Danger")]
	public void ThePredictionFollowsTheStrengthRatio(int enemyStrength, string prediction)
	{
		using (new GameHarness())
		{
			GameHarness.Game.EventView.StartEvent(EventType.Combat, AddFodder(enemyStrength));
			GameHarness.Wait(1);
			Assert.Contains("PredictionText: \"" + prediction + "\"", GameHarness.Screen);
		}
	}

	[Fact]
	public void TheForestEventOpensTheChestGivesTheForestLootAndCloses()
	{
		using (new GameHarness())
		{
			Player p = GameHarness.Player;
			Node home = p.HostNode;
			// The forest sits beside the hero with a fixed 120 money so the payout can be checked
			// exactly; home is kept to prove the event does not move the hero.
			Forest forest = (Forest)p.HostWorldArea.PlaceNode(NodeType.Forest, p.WorldAreaCoords.x + 1, p.WorldAreaCoords.y);
			forest.Loot = LootFactory.Create(StatBonusType.Money, 120);

			GameHarness.Game.EventView.StartEvent(EventType.Forest, forest);
			GameHarness.Wait(4);

			// The chest is looked up by path under the event's transform and must show its opened
			// sprite once the event has run.
			Transform chest = GameHarness.Game.EventView.GetEvent(EventType.Forest).transform.Find("LetterboxPanel/TreasureChest");
			Assert.Equal("chest_open", chest.GetComponent<Image>().sprite.name);
			Assert.Equal(120, p.Money);
			Assert.True(forest.Cleared);
			Assert.False(GameHarness.Game.EventView.Active);
			Assert.Equal(home, p.HostNode);
		}
	}

	[Theory]
	[InlineData(70)]
	[InlineData(0)]
	public void WalkingIntoAForestTakesItsLootClearsItAndItRegrowsNextGeneration(int fame)
	{
		using (new GameHarness())
		{
			Player p = GameHarness.Player;
			Forest forest = (Forest)p.HostWorldArea.PlaceNode(NodeType.Forest, p.WorldAreaCoords.x, p.WorldAreaCoords.y + 1);
			// A forest placed during play has no loot until the next generation.
			forest.Loot = fame > 0 ? LootFactory.Create(StatBonusType.Fame, fame) : null;
			// Moves must be refreshed after placing the node, or the up arrow would not treat the
			// new forest as a legal step.
			p.Controller.RefreshPossibleMoves();

			GameHarness.Key(KeyCode.UpArrow);
			Assert.Equal(forest, p.HostNode);
			// The hero starts with no fame, so after the step fame equals the loot, or stays 0 in
			// the null-loot case.
			Assert.Equal(fame, p.Fame);
			Assert.True(forest.Cleared);

			// A new generation regrows the forest: it is uncleared again and holds fresh loot,
			// even in the case that started with none.
			GameHarness.Game.AdvanceGeneration();
			Assert.False(forest.Cleared);
			Assert.NotNull(forest.Loot);
		}
	}
}
