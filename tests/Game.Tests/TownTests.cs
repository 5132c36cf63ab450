/*
 * Tests entering the home town, choosing mates and the card game that makes the next generation.
 * HomeTown is the town the hero stands on, and Event finds the town event object, so both need the
 * hero on its home town with that event loaded. WaitFor steps the engine until a condition holds.
 * SetUpMate fixes the first mate's requirement at 500 gold so money checks have known numbers. The
 * mating tests press Enter, pick Option1, wait for the sliding panel, confirm the name and then
 * flip cards.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TownTests
{
	static Town HomeTown { get { return (Town)GameHarness.Player.HostNode; } }
	static TownEvent Event { get { return UnityEngine.Object.FindObjectOfType<TownEvent>(); } }

	/// <summary>
	/// Steps at most seconds * 30 frames and stops early once done is true, so 10 seconds allow 300
	/// steps; done is asked again at the end, so a condition met on the last step still counts.
	/// </summary>
	static bool WaitFor(Func<bool> done, float seconds)
	{
		for (int i = 0; i < seconds * 30 && !done(); i++)
			Engine.Step();
		return done();
	}

	// The first mate asks for money; the player has it or not.
	static Hero SetUpMate(bool playerHasIt)
	{
		// Overwrites the requirement so it is 500 gold whatever the generated mate asked.
		Hero mate = HomeTown.Mates[0];
		mate.MateRequirement = LootFactory.Create(StatBonusType.Money, 500);
		if (playerHasIt)
			GameHarness.Player.ReceiveLoot(LootFactory.Create(StatBonusType.Money, 500));
		return mate;
	}

	[Fact]
	public void EnteringATownShowsItsInfoAndMatesAndTheExitLeavesIt()
	{
		using (new GameHarness())
		{
			Town town = HomeTown;
			Hero mate = SetUpMate(false);
			GameHarness.Press("EnterButton");
			TownEvent ev = Event;
			string screen = GameHarness.Screen;
			Assert.True(ev.gameObject.activeInHierarchy);
			// The title shows the town name and its level in brackets.
			Assert.Contains("TitleText: \"" + town.GetName() + " [Level " + town.Level + "]\"", screen);
			Assert.Contains("MateInfoView/Title: \"" + mate.Name + " | <color=", screen);
			Assert.Contains("MateRequirementCallout/Text: \"500\"", screen);
			// The hero starts with no money, so its callout shows 0 against the 500 asked.
			Assert.Contains("PlayerStatCallout/Text: \"0\"", screen);

			// The Building tab swaps the mate view for the town info.
			GameHarness.Press("Building");
			Assert.Contains("TownInfoView/TributeBack/Tribute Text: \"Pays a tribute every", GameHarness.Screen);
			Assert.DoesNotContain("MateInfoView/Title", GameHarness.Screen);

			GameHarness.Press("ExitSign");
			Assert.False(ev.gameObject.activeInHierarchy);
			GameHarness.Key(KeyCode.RightArrow);
			// Leaving the town and moving one cell ends the first turn, taking the year from 0 to
			// 1.
			Assert.Equal(1, GameHarness.Game.CurrentYear);
			Assert.Empty(Engine.Errors);
		}
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void AMateCanBeChosenOnlyWithItsRequirement(bool playerHasIt)
	{
		using (new GameHarness())
		{
			Hero mate = SetUpMate(playerHasIt);
			GameHarness.Press("EnterButton");
			// The heart on Option1 shows exactly when the hero holds the requirement.
			Assert.Equal(playerHasIt, Event.transform.Find("LetterboxPanel/Option1/HeartCallout").gameObject.activeSelf);
			GameHarness.Press("Option1");
			// Choosing takes the mate out of the town's list only when affordable; the town event
			// stays open either way.
			Assert.Equal(!playerHasIt, HomeTown.Mates.Contains(mate));
			Assert.True(Event.gameObject.activeInHierarchy);
		}
	}

	[Fact]
	public void AnEmptyMateSlotIsNeitherSelectedNorChosen()
	{
		using (new GameHarness())
		{
			// A null first slot: pressing its option must neither select nor choose and must log
			// no error.
			HomeTown.Mates[0] = null;
			GameHarness.Press("EnterButton");
			GameHarness.Press("Option1");
			Assert.True(Event.gameObject.activeInHierarchy);
			Assert.DoesNotContain("MateInfoView/Title", GameHarness.Screen);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void MatingGivesTheFlippedCardsToTheNamedChildOfTheNextGeneration()
	{
		using (new GameHarness())
		{
			Town town = HomeTown;
			Player player = GameHarness.Player;
			SetUpMate(true);
			int strength = player.Strength, generation = GameHarness.Game.CurrentGeneration;
			GameHarness.Press("EnterButton");
			TownEvent ev = Event;
			GameHarness.Press("Option1");

			Transform fameResults = ev.transform.Find("HUD/FameResults");
			// Fame results show first, within up to 10 seconds of steps.
			Assert.True(WaitFor(() => fameResults.gameObject.activeSelf, 10f));
			Assert.Equal(player.Fame + " Fame!", fameResults.Find("FameResultsAmount").GetComponent<Text>().text);

			MatingGame game = ev.MatingGameTransform.GetComponent<MatingGame>();
			// Then the card game's panel slides open, and a further 1.5 s passes before the cards
			// are read.
			Assert.True(WaitFor(() => game.SlidingPanel.Open, 10f));
			GameHarness.Wait(1.5f);
			FlipCard[] cards = game.GetComponentsInChildren<FlipCard>();
			Assert.All(cards, c => Assert.NotNull(c.Loot));
			// At least six flips are granted, and the count appears in the text.
			Assert.True(game.FlipsRemaining >= 6);
			Assert.Contains("Flips Remaining Text: \"" + game.FlipsRemaining + " Flips\"", GameHarness.Screen);
			Assert.Contains("Title: \"Enter Hero Name\"", GameHarness.Screen);

			// The first enabled, interactable input field is taken as the name prompt.
			InputField field = UnityEngine.Object.FindObjectsOfType<InputField>().First(f => f.enabled && f.interactable);
			field.text = "Alba Stone";
			GameHarness.Press("OKButton");
			GameHarness.Press("AutoFlipButton");
			// Auto flip plays out the flips; the event must close within 30 seconds.
			Assert.True(WaitFor(() => !ev.gameObject.activeInHierarchy, 30f));

			FlipCard[] flipped = cards.Where(c => c.IsFlipped).ToArray();
			// Sums flipped stat-bonus cards of one type; money cards of 200 and 300 would add 500
			// to the hero's 500.
			Func<StatBonusType, int> sum = t => flipped.Select(c => c.Loot as StatBonus).Where(b => b != null && b.Type == t).Sum(b => (int)b.Value);
			Assert.Equal(500 + sum(StatBonusType.Money), player.Money);
			Assert.Equal(strength + sum(StatBonusType.Strength), player.Strength);
			foreach (Equipment trait in flipped.Select(c => c.Loot as Equipment).Where(e => e != null && e.IsTrait))
				Assert.True(player.HasEquipment(trait.Type));

			Assert.Equal("Alba Stone", player.Name);
			Assert.Equal(generation + 1, GameHarness.Game.CurrentGeneration);
			// The child starts at age 16, and the one move after it brings the year to 17.
			Assert.Equal(16, player.Life.Age);
			Assert.Same(town, player.HomeTown);
			Assert.Same(player, town.Owner);
			GameHarness.Key(KeyCode.RightArrow);
			Assert.Equal(17, GameHarness.Game.CurrentYear);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void TheMatingDeckFollowsTheParentsTraits()
	{
		using (new GameHarness())
		{
			// The card game is found even while inactive, and its cards are filled directly
			// without playing.
			MatingGame game = GameHarness.Game.EventView.GetComponentInChildren<MatingGame>(true);
			FlipCard[] cards = game.GetComponentsInChildren<FlipCard>(true);
			Hero parent1 = CharacterFactory.CreateHero(CharacterType.All);
			Hero parent2 = CharacterFactory.CreateHero(CharacterType.All);
			parent1.Trait1 = LootFactory.Create(EquipmentType.Greedy);
			parent1.Trait2 = LootFactory.Create(EquipmentType.Golden);
			parent2.Trait1 = LootFactory.Create(EquipmentType.Haggler);
			Func<StatBonusType, int> count = t => cards.Count(c => c.Loot is StatBonus && ((StatBonus)c.Loot).Type == t);

			// Greedy: no money card; Golden is not inherited outside the volcano area.
			game.SetCardLoot(HomeTown, parent1, parent2);
			Assert.All(cards, c => Assert.NotNull(c.Loot));
			Assert.Equal(0, count(StatBonusType.Money));
			Equipment[] traits = cards.Select(c => c.Loot as Equipment).Where(e => e != null).ToArray();
			Assert.Contains(traits, e => e.Type == EquipmentType.Greedy);
			Assert.Contains(traits, e => e.Type == EquipmentType.Haggler);
			Assert.DoesNotContain(traits, e => e.Type == EquipmentType.Golden);

			parent1.Trait1 = null;
			game.SetCardLoot(HomeTown, parent1, parent2);
			// Without Greedy at least three money cards appear, and one rare money card is worth
			// 1200.
			Assert.True(count(StatBonusType.Money) >= 3);
			Assert.Contains(cards, c => c.IsLootRare() && ((StatBonus)c.Loot).Value == 1200);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void AShopDiscountLowersAMoneyRequirement()
	{
		using (new GameHarness())
		{
			Player player = GameHarness.Player;
			Hero mate = SetUpMate(false);
			player.Trait1 = LootFactory.Create(EquipmentType.Haggler);
			player.ReceiveLoot(LootFactory.Create(StatBonusType.Money, 400));
			// Haggler lowers the 500 requirement to 400 (20% off), so the hero's 400 meets the
			// discounted amount but not the stored one.
			Assert.Equal(400, ((StatBonus)mate.GetMateRequirement(player)).Value);
			Assert.True(player.HasLoot(mate.GetMateRequirement(player)));
			Assert.False(player.HasLoot(mate.MateRequirement));

			GameHarness.Press("EnterButton");
			Assert.True(Event.transform.Find("LetterboxPanel/Option1/HeartCallout").gameObject.activeSelf);
			Assert.Contains("MateRequirementCallout/Text: \"400\"", GameHarness.Screen);
		}
	}

	[Fact]
	public void TheChildStartsAfreshButKeepsFameMoneyAndItems()
	{
		using (new GameHarness())
		{
			Player player = GameHarness.Player;
			int strength = player.Strength;
			Equipment item = LootFactory.Create(EquipmentType.Hammer1);
			player.ReceiveLoot(item);
			player.ReceiveLoot(LootFactory.Create(StatBonusType.Strength, 20));
			player.ReceiveLoot(LootFactory.Create(StatBonusType.Money, 300));
			player.ReceiveLoot(LootFactory.Create(StatBonusType.Fame, 50));
			// Reset brings strength back to its start value but keeps money, fame and items.
			player.Reset();
			Assert.Equal(strength, player.Strength);
			Assert.Equal(300, player.Money);
			Assert.Equal(50, player.Fame);
			Assert.Same(item, player.Item1);
		}
	}

	[Fact]
	public void AThirdTraitWonInTheCardGameReplacesTheCarriedTraitThePlayerPicks()
	{
		using (new GameHarness())
		{
			Player player = GameHarness.Player;
			SetUpMate(true);
			GameHarness.Press("EnterButton");
			GameHarness.Press("Option1");
			MatingGame game = Event.MatingGameTransform.GetComponent<MatingGame>();
			Assert.True(WaitFor(() => game.SlidingPanel.Open, 10f));
			// Confirms the name prompt so flipping can begin.
			GameHarness.Press("OKButton");

			// The child wins three traits: two fill the slots, the third waits, paused, on the pick.
			FlipCard[] cards = game.GetComponentsInChildren<FlipCard>();
			Equipment[] won = { LootFactory.Create(EquipmentType.Guide), LootFactory.Create(EquipmentType.Haggler), LootFactory.Create(EquipmentType.Seer) };
			// Exactly three flips, and each card gets one of the chosen traits before it is
			// pressed.
			game.FlipsRemaining = 3;
			for (int i = 0; i < 3; i++)
			{
				cards[i].Loot = won[i];
				GameHarness.Press(cards[i].name);
			}
			Assert.True(WaitFor(() => MessageBox.IsShowing, 10f));
			GameHarness.Wait(1f);
			// The third trait is the one that ended up in neither slot.
			Equipment trait1 = player.Trait1, trait2 = player.Trait2, third = won.Single(t => t != trait1 && t != trait2);
			// The game is paused (time scale 0) while the choice is shown, and runs at 1 again
			// once it is made.
			Assert.Equal(0f, Time.timeScale);
			Assert.Contains("Message: \"A new trait: " + third.GetName() + ". Both trait slots are full; which trait does it replace, " + trait1.GetName() + " or " + trait2.GetName() + "?\"", GameHarness.Screen);
			// Replacing slot 2 keeps Trait1 and puts the waiting trait in Trait2.
			GameHarness.Press("Trait2Choice");
			Assert.Same(trait1, player.Trait1);
			Assert.Same(third, player.Trait2);
			Assert.Equal(1f, Time.timeScale);
		}
	}
}
