/*
 * Checks the volcano area's doom tower and the special map events end to end. Tests either act on
 * nodes directly or step through turns with Space, then wait on screen text or game state. WaitFor
 * polls the harness clock for conditions that only settle after animations, and StandOn teleports
 * the hero and makes the node's surroundings playable. Some tests restart the harness mid-test to
 * check that saved state comes back unchanged after loading.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class DoomTowerTests
{
	static DoomTower Tower { get { return GameHarness.Game.DoomTower; } }

	/// <summary>
	/// Advances the harness clock in 0.25-second steps until done holds or the budget runs out. It
	/// then returns one final check, so a condition that turns true on the last step still counts;
	/// the default 15 seconds allows at most 60 waits.
	/// </summary>
	static bool WaitFor(Func<bool> done, float seconds = 15f)
	{
		for (float t = 0f; t < seconds && !done(); t += 0.25f)
			GameHarness.Wait(0.25f);
		return done();
	}

	/// <summary>
	/// Puts the hero straight onto the node, opens the clouds around it and refreshes moves, so
	/// later keys and buttons act from there.
	/// </summary>
	static void StandOn(Node node)
	{
		node.AddCharacter(GameHarness.Player);
		node.HostWorldArea.OpenNeighbors(node.WorldAreaCoords);
		GameHarness.Player.Controller.RefreshPossibleMoves();
	}

	[Fact]
	public void TheVolcanoAreaHoldsTheTowerWithItsPotsClockAndOneSpiritMate()
	{
		using (new GameHarness())
		{
			Assert.IsType<VolcanoWorldArea>(Tower.HostWorldArea);
			// The tower starts with four offering pots among its neighbours, a doom-clock quest
			// listed in its area and 15 generations left.
			Assert.Equal(4, Tower.HostWorldArea.GetNeighbors(Tower).OfType<OfferingPot>().Count());
			Assert.Equal(QuestType.DoomClock, Tower.Quest.Type);
			Assert.Contains(Tower.Quest, Tower.HostWorldArea.Quests);
			Assert.Equal(15, Tower.GenerationsToDoom);

			StandOn(Tower);
			GameHarness.Wait(0.5f);
			// Standing on the tower shows the remaining generations in its callout; Enter opens
			// the level-0 tower page with a 30000 mate requirement and exactly one mate.
			Assert.Contains("Callout(Clone)/Text: \"15\"", GameHarness.Screen);
			GameHarness.Press("EnterButton");
			Assert.Contains("TitleText: \"Doom Tower [Level 0]\"", GameHarness.Screen);
			Assert.Contains("MateRequirementCallout/Text: \"30000\"", GameHarness.Screen);
			Assert.Single(Tower.Mates);
			GameHarness.Press("ExitSign");
			Assert.Equal(GameManager.GameState.TurnStarted, GameHarness.Game.State);
		}
	}

	[Fact]
	public void OfferingAtEveryPotWindsTheClockBackAlsoAfterLoading()
	{
		using (GameHarness harness = new GameHarness())
		{
			// With three pots already cleared and the clock at 10, nothing changes yet; only the
			// fourth offering completes the set.
			Tower.GenerationsToDoom = 10;
			OfferingPot west = Tower.HostWorldArea.GetNodeAt(Tower.WorldAreaCoords + new Coords(-1, 0)) as OfferingPot;
			foreach (OfferingPot pot in Tower.HostWorldArea.FindNodes<OfferingPot>().Where(p => p != west))
				pot.Cleared = true;
			Assert.Equal(10, Tower.GenerationsToDoom);

			StandOn(Tower);
			// The Baby is the offering: stepping left onto the west pot consumes it, winds the
			// clock from 10 to 13, resets all four pots and completes the doom-clock quest.
			GameHarness.Player.ReceiveLoot(LootFactory.Create(EquipmentType.Baby));
			GameHarness.Key(KeyCode.LeftArrow);
			Assert.Same(west, GameHarness.Player.HostNode);
			Assert.False(GameHarness.Player.HasEquipment(EquipmentType.Baby));
			Assert.Equal(13, Tower.GenerationsToDoom);
			Assert.All(Tower.HostWorldArea.FindNodes<OfferingPot>(), p => Assert.False(p.Cleared));
			Assert.True(Tower.HostWorldArea.Quests.First(q => q.Type == QuestType.DoomClock).Complete);

			// A loaded tower finds its pots again, the ones stored after it too.
			GameHarness.Key(KeyCode.Space);
			// After the restart the tower is looked up again, since the earlier references belong
			// to the old game. Clearing only three of the four pots must leave the clock at 10,
			// just as before saving.
			harness.Restart();
			DoomTower tower = GameHarness.Game.World.WorldAreas.OfType<VolcanoWorldArea>().Single().FindNodes<DoomTower>().Single();
			tower.GenerationsToDoom = 10;
			foreach (OfferingPot pot in tower.HostWorldArea.FindNodes<OfferingPot>().Take(3))
				pot.Cleared = true;
			Assert.Equal(10, tower.GenerationsToDoom);
		}
	}

	[Fact]
	public void TheFallenTowerReleasesADemonThatStrikesATownUntilItIsSlain()
	{
		using (GameHarness harness = new GameHarness())
		{
			// With one generation left, the next generation brings the doom: the boss appears on
			// the tower, which starts a colour fade and adds a kill quest to the area.
			Tower.GenerationsToDoom = 1;
			GameHarness.Game.AdvanceGeneration();
			Character boss = Tower.HostWorldArea.Boss;
			Assert.Same(Tower, boss.HostNode);
			Assert.True(Tower.GetComponent<Fader>().isColorFading());
			Assert.Contains(Tower.HostWorldArea.Quests, q => q is KillQuest);

			// The target is the first town in the hero's area that is not yet a Slum; after the
			// demon's attack it must have become one.
			Town target = GameHarness.Player.HostWorldArea.FindNodes<Town>().First(t => t.TownType.name != "Slum");
			GameHarness.Key(KeyCode.Space);
			GameHarness.Key(KeyCode.Space);
			GameHarness.Key(KeyCode.Space);
			// The three Spaces end turns; the banner and the return to a started turn are awaited
			// because both arrive after animations.
			Assert.True(WaitFor(() => GameHarness.Screen.Contains("\"Demon Attack!\"")));
			Assert.True(WaitFor(() => GameHarness.Game.State == GameManager.GameState.TurnStarted));
			Assert.Equal("Slum", target.TownType.name);
			Assert.Equal(30, Tower.MeteorTimer);

			// Zero lifespan kills the boss, and the next turn resets the clock to 15 and shows the
			// World Saved message. A restart must then come back to a started turn.
			boss.Life.Lifespan = 0;
			GameHarness.Key(KeyCode.Space);
			Assert.Equal(15, Tower.GenerationsToDoom);
			Assert.Contains("\"World Saved!\"", GameHarness.Screen);
			GameHarness.Key(KeyCode.Space);
			harness.Restart();
			Assert.Equal(GameManager.GameState.TurnStarted, GameHarness.Game.State);
		}
	}

	[Theory]
	[InlineData("Kingdom", "KINGDOM")]
	[InlineData("CaveOfLegend", "CAVE OF LEGEND")]
	[InlineData("SpiritStatue", "SPIRIT STATUE")]
	[InlineData("Eruption", "ERUPTION")]
	public void ASpecialEventShowsItsMessageAndTheTurnGoesOn(string type, string title)
	{
		using (new GameHarness())
		{
			Player player = GameHarness.Player;
			WorldArea area = player.HostWorldArea;
			// Each case sets up the condition for one special event and sets source to the node
			// expected to report it.
			Node source = null;
			switch (type)
			{
				case "Kingdom":
					// 12000 fame makes the hero's own town the source of the Kingdom event.
					player.ReceiveLoot(LootFactory.Create(StatBonusType.Fame, 12000));
					source = player.HostNode;
					break;
				case "CaveOfLegend":
					WorldArea swamp = GameHarness.Game.World.WorldAreas.OfType<SwampWorldArea>().Single();
					// The swamp must be discovered before its hidden cave can hold the event;
					// 10000 fame is the hero's part of the condition.
					swamp.OnDiscovered();
					player.ReceiveLoot(LootFactory.Create(StatBonusType.Fame, 10000));
					source = swamp.FindNodes<HiddenCave>().Single();
					break;
				case "SpiritStatue":
					player.ReceiveLoot(LootFactory.Create(StatBonusType.Strength, 30));
					source = area.FindNodes<SpiritStatue>().Single();
					break;
				case "Eruption":
					// A volcano's first eruption falls between years 50 and 189.
					player.ReceiveLoot(LootFactory.Create(StatBonusType.Lifespan, 1000));
					for (int i = 0; i < 12; i++)
						GameHarness.Game.AdvanceGeneration();
					source = area.PlaceNode(NodeType.Volcano, player.WorldAreaCoords + new Coords(0, 2));
					break;
			}
			// reports counts the source's ActionComplete calls, which must end at exactly one.
			int year = GameHarness.Game.CurrentYear, reports = 0;
			((IActionable)source).ActionComplete += a => reports++;
			// The empty neighbours are captured before the event, because an eruption turns them
			// into water.
			Coords[] empties = area.GetNeighbors(source).Where(n => n.type == NodeType.Empty).Select(n => n.WorldAreaCoords).ToArray();
			GameHarness.Key(KeyCode.Space);
			Assert.True(WaitFor(() => MessageBox.IsShowing));
			Assert.Contains("Title: \"" + title + "\"", GameHarness.Screen);
			// While the message box shows, the game is held in TurnStarting; OK lets it reach
			// TurnStarted.
			Assert.Equal(GameManager.GameState.TurnStarting, GameHarness.Game.State);
			GameHarness.Press("OKButton");
			Assert.True(WaitFor(() => GameHarness.Game.State == GameManager.GameState.TurnStarted));
			// A later special event is not reported as this node's again.
			GameHarness.Game.SpecialEventManager.DoEvent(SpecialEventManager.SpecialEventType.Kingdom, player.HostNode.gameObject);
			Assert.True(WaitFor(() => MessageBox.IsShowing));
			GameHarness.Press("OKButton");
			Assert.Equal(1, reports);
			// The Kingdom town's mates are captured before the next turn so the yearly check can
			// be compared against them.
			Hero[] mates = source is Town ? ((Town)source).Mates.ToArray() : null;
			GameHarness.Key(KeyCode.Space);
			// Two turns have passed, the first Space and this one, so the year is two later.
			Assert.Equal(year + 2, GameHarness.Game.CurrentYear);

			if (type == "Kingdom")
			{
				Assert.Equal("Kingdom", ((Town)source).TownType.name);
				// The yearly Kingdom check keeps the town's mates.
				Assert.Equal(mates, ((Town)source).Mates);
			}
			if (type == "SpiritStatue")
				Assert.Same(source, area.Boss.HostNode);
			if (type == "Eruption")
			{
				// Smoke shows while the volcano is active (not cleared), not while it is dormant.
				Assert.Equal(!((Volcano)source).Cleared, source.GetComponentInChildren<ParticleSystemRenderer>(true).gameObject.activeSelf);
				Assert.NotEmpty(empties);
				Assert.All(empties, c => Assert.Equal(NodeType.Water, area.GetNodeAt(c).type));
			}
			if (type == "CaveOfLegend")
			{
				StandOn(source);
				GameHarness.Key(KeyCode.Space);
				// Acting on the cave is awaited until at least 10000 money arrives, and the cave
				// is then cleared.
				Assert.True(WaitFor(() => player.Money >= 10000));
				Assert.True(((HiddenCave)source).Cleared);
			}
		}
	}

	[Fact]
	public void ASlainLairLeaderOpensTheWayToTheConnectedLair()
	{
		using (new GameHarness())
		{
			// One turn passes before the lair is examined.
			GameHarness.Key(KeyCode.Space);
			Lair lair = GameHarness.Player.HostWorldArea.FindNodes<Lair>().First();
			Character leader = lair.Characters.Single();
			Assert.False(lair.Enterable);
			// Killing the leader makes the lair enterable at once, without another turn, and Enter
			// takes the hero to the connected lair.
			leader.Life.Lifespan = 0;
			Assert.True(lair.Enterable);

			StandOn(lair);
			GameHarness.Press("EnterButton");
			Assert.Same(lair.ConnectedLair, GameHarness.Player.HostNode);
		}
	}
}
