/*
 * Tests moving between areas by border path, station, airship and dock, and the world and area
 * quests with their fame rewards. P and W are the harness's hero and world. Teleport opens the
 * target's neighbours, adds the hero there and refreshes its moves. Walkable picks a free,
 * non-border neighbour the hero may enter. AssertFame waits 3 seconds and then reads the fame
 * counter. Kill sets a lifespan to 0 and waits for the death to be handled.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TravelAndQuestTests
{
	static Player P { get { return GameHarness.Player; } }
	static World W { get { return (World)GameHarness.Game.World; } }

	// Puts the hero on a node as a lair or station does (setup only).
	static void Teleport(Node node)
	{
		node.HostWorldArea.OpenNeighbors(node.WorldAreaCoords);
		node.AddCharacter(P, true, true);
		// Refreshing makes the hero's possible moves match the new node.
		P.Controller.RefreshPossibleMoves();
	}

	static Node Walkable(Node next)
	{
		// First throws if no neighbour qualifies.
		return next.HostWorldArea.GetNeighbors(next).First(n => n.type != NodeType.Border && n.type != NodeType.BorderPath
			&& n.CharacterCanMoveTo(P) && n.Characters.Count == 0);
	}

	static void AssertFame(int fame)
	{
		GameHarness.Wait(3);
		Assert.Contains("Fame_Text: \"" + fame + "\"", GameHarness.Screen);
	}

	static void Kill(Character c)
	{
		c.Life.Lifespan = 0;
		GameHarness.Wait(3);
	}

	[Fact]
	public void BorderPathCrossesIntoTheNeighbourAreaAndTheChecklistCountsBoth()
	{
		using (new GameHarness(seed: 5))
		{
			WorldArea home = P.HostWorldArea;
			BorderPath path = home.FindNodes(NodeType.BorderPath).Cast<BorderPath>().First(b => b.Destination != null);
			// The hero stands beside the path, so clicking it crosses to its destination in the
			// next area.
			Teleport(Walkable(path));
			GameHarness.Click(path.transform.position);
			WorldArea next = path.Destination.HostWorldArea;
			Assert.Same(path.Destination, P.HostNode);
			Assert.True(next.IsDiscovered);

			ChecklistQuest visit = W.VisitAllWorldsQuest;
			WorldArea[] others = W.WorldAreas.Where(a => a != home && a != next).ToArray();
			// Checks off every remaining area but one, plus home (next was checked by crossing),
			// so one is still missing.
			for (int i = 0; i < others.Length - 1; i++)
				visit.OnItemChecked(others[i]);
			visit.OnItemChecked(home);
			Assert.False(visit.Complete);
			visit.OnItemChecked(others[others.Length - 1]);
			Assert.True(visit.Complete);
			// The counter started at 0, so it now shows exactly the quest's FameReward.
			AssertFame(visit.FameReward);
		}
	}

	[Fact]
	public void StationsLinkByTicketCarryTheHeroAndUnlinkWhenOneIsDestroyed()
	{
		using (new GameHarness(seed: 5))
		{
			WorldArea area = P.HostWorldArea;
			// The two stations take the first two build locations around the home town.
			Node[] sites = area.GetNeighbors(P.HostNode).Where(n => n.type == NodeType.BuildLocation).ToArray();
			Station a = (Station)area.PlaceNode(NodeType.Station, sites[0].WorldAreaCoords);
			Station b = (Station)area.PlaceNode(NodeType.Station, sites[1].WorldAreaCoords);
			Teleport(a);
			// Six turns on station a yield a ticket from a; a is not linked yet.
			for (int i = 0; i < 6; i++)
				GameHarness.Key(KeyCode.Space);
			Assert.Contains(P.Equipment, e => e != null && e.Type == EquipmentType.Ticket && e.Source == a);
			Assert.Null(a.ConnectedStation);

			Teleport(b);
			// A turn on b with the ticket links both stations, uses up the ticket and pays the
			// station quest's fame.
			GameHarness.Key(KeyCode.Space);
			GameHarness.Wait(2);
			Assert.Same(a, b.ConnectedStation);
			Assert.Same(b, a.ConnectedStation);
			Assert.DoesNotContain(P.Equipment, e => e != null && e.Type == EquipmentType.Ticket);
			AssertFame(W.ConnectStationsQuest.FameReward);

			GameHarness.Press("EnterButton");
			// Entering b carries the hero to a; destroying a then unlinks b and makes it not
			// enterable.
			Assert.Same(a, P.HostNode);
			Object.Destroy(a.gameObject);
			GameHarness.Wait(1);
			Assert.Null(b.ConnectedStation);
			Assert.False(b.Enterable);
		}
	}

	[Fact]
	public void AirshipCarriesTheHeroToItsPartnerInAnotherArea()
	{
		using (new GameHarness(seed: 5))
		{
			// The first airship of the pair is in the hero's area.
			GameObject[] pair = W.CreateAirshipRandomly(1, true);
			Airship a = pair[0].GetComponent<Airship>(), b = pair[1].GetComponent<Airship>();
			Assert.Same(P.HostWorldArea, a.HostWorldArea);
			Teleport(a);
			GameHarness.Press("EnterButton");
			Assert.Same(b, P.HostNode);
			Assert.True(b.HostWorldArea.IsDiscovered);
			// Only the airship the hero arrived at is drawn.
			Assert.True(b.Renderer.enabled && !a.Renderer.enabled);
			Object.Destroy(b.gameObject);
			GameHarness.Wait(1);
			Assert.False(a.Enterable);
		}
	}

	[Fact]
	public void DockBringsARaftEveryTenYears()
	{
		using (new GameHarness(seed: 5))
		{
			Node site = P.HostWorldArea.GetNeighbors(P.HostNode).First(n => n.type == NodeType.BuildLocation);
			Dock dock = (Dock)P.HostWorldArea.PlaceNode(NodeType.Dock, site.WorldAreaCoords);
			Assert.Equal("A dock. It brings goods every 10 years.", dock.GetDescription());
			GameHarness.Click(dock.transform.position);
			// Ten turns after moving onto the dock bring a raft into the hero's equipment.
			for (int i = 0; i < 10; i++)
				GameHarness.Key(KeyCode.Space);
			Assert.Contains(P.Equipment, e => e != null && e.Type == EquipmentType.Raft1);
		}
	}

	[Fact]
	public void ClearingTheLastForestOfTheAreaPaysTheQuestFame()
	{
		using (new GameHarness(seed: 5))
		{
			WorldArea area = P.HostWorldArea;
			Forest[] forests = area.FindNodes(NodeType.Forest).Cast<Forest>().ToArray();
			Forest last = forests.First(f => area.GetNeighbors(f).Any(n => n.type == NodeType.Empty && n.Characters.Count == 0));
			// Marks every other forest cleared, so the chosen one is the last; it needs a free
			// empty neighbour to stand on.
			foreach (Forest f in forests.Where(f => f != last))
				f.Cleared = true;
			Assert.False(last.Quest.Complete);
			last.Loot = LootFactory.Create(StatBonusType.Money, 10);
			Teleport(area.GetNeighbors(last).First(n => n.type == NodeType.Empty && n.Characters.Count == 0));
			GameHarness.Click(last.transform.position);
			Assert.True(last.Quest.Complete);
			// Forest quest fame is 200 times the area's difficulty, 400 at difficulty 2.
			AssertFame(200 * area.Difficulty);
		}
	}

	[Fact]
	public void AreaQuestsStayHiddenAndBothLairsMustFallForTheirQuest()
	{
		using (new GameHarness(seed: 5))
		{
			// World quests start discovered, while the area's own quests start hidden.
			Assert.True(W.VisitAllWorldsQuest.Discovered && W.KillAllBossesQuest.Discovered && W.ConnectStationsQuest.Discovered);
			WorldArea area = P.HostWorldArea;
			Assert.All(area.Quests, q => Assert.False(q.Discovered));
			GameHarness.Key(KeyCode.Space);
			Lair[] lairs = area.FindNodes(NodeType.Lair).Cast<Lair>().ToArray();
			Quest quest = lairs[0].Quest;
			// Both lairs share one quest: the first kill makes its lair enterable, but the quest
			// waits for the second.
			Assert.Same(quest, lairs[1].Quest);
			Kill(lairs[0].Characters[0]);
			Assert.True(lairs[0].Enterable);
			Assert.False(quest.Complete);
			Kill(lairs[1].Characters[0]);
			Assert.True(quest.Complete);
			// The lair quest pays 300 times the area's difficulty.
			AssertFame(300 * area.Difficulty);
		}
	}

	[Fact]
	public void SpiritStatueBossCarriesAKillQuestThatChecksOffItsArea()
	{
		using (new GameHarness(seed: 5))
		{
			WorldArea area = P.HostWorldArea;
			// After this turn and the OK press, the boss stands on the area's spirit statue and
			// its kill quest is discovered.
			P.ReceiveLoot(LootFactory.Create(StatBonusType.Strength, 100));
			GameHarness.Key(KeyCode.Space);
			GameHarness.Press("OKButton");
			Character boss = area.Boss;
			Assert.Contains(boss, area.FindNodes(NodeType.SpiritStatue)[0].Characters);
			Quest kill = area.Quests.OfType<KillQuest>().Single();
			Assert.True(kill.Discovered);
			Kill(boss);
			Assert.True(kill.Complete);
			// One boss is not enough for the kill-all-bosses quest.
			Assert.False(W.KillAllBossesQuest.Complete);
			// The boss kill pays 1000 times the area's difficulty.
			AssertFame(1000 * area.Difficulty);
		}
	}

	[Fact]
	public void YearsPassingWithNoFightClearNoLairCompleteNoQuestAndKillNoBoss()
	{
		using (new GameHarness(seed: 5))
		{
			P.ReceiveLoot(LootFactory.Create(StatBonusType.Strength, 100));
			P.ReceiveLoot(LootFactory.Create(StatBonusType.Lifespan, 1000));
			GameHarness.Key(KeyCode.Space);
			GameHarness.Press("OKButton");
			Character boss = P.HostWorldArea.Boss;
			// Five generations pass while the extra lifespan keeps the hero alive; without a fight
			// no boss dies, no lair opens and no quest completes.
			for (int i = 0; i < 5; i++)
				GameHarness.Game.AdvanceGeneration();
			Assert.False(boss.Dead);
			Assert.All(W.WorldAreas.SelectMany(a => a.FindNodes(NodeType.Lair)), l => Assert.False(((Lair)l).Enterable));
			Assert.All(W.WorldAreas.SelectMany(a => a.Quests), q => Assert.False(q.Complete));
		}
	}
}
