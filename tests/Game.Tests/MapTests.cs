/*
 * Checks movement on the world map and what nodes do when the hero steps onto them, all through
 * the game harness. Sides and Keys share one order so KeyOf can turn a direction into its arrow
 * key. PlaceBeside puts a node on a free side cell of the hero and refreshes moves, and the tests
 * then step there with KeyOf. OpenCells counts open cloud cells so tests can measure how many an
 * action reveals. PlaceBeside and KeyOf are internal, so other tests can reuse them.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MapTests
{
	/// <summary>
	/// The order is West, North, East, South, which must match Keys and the (int)d - 1 indexing, so
	/// Direction values run from 1 in this order.
	/// </summary>
	static readonly Direction[] Sides = { Direction.West, Direction.North, Direction.East, Direction.South };

	static readonly KeyCode[] Keys = { KeyCode.LeftArrow, KeyCode.UpArrow, KeyCode.RightArrow, KeyCode.DownArrow };

	internal static KeyCode KeyOf(Direction d) { return Keys[(int)d - 1]; }

	// A node of the type on a plain side cell of the player, its generation started.
	internal static Node PlaceBeside(NodeType type, out Direction side, bool startGeneration = true)
	{
		Player p = GameHarness.Player;
		side = Sides.First(d => {
			Node n = p.HostWorldArea.GetNodeAt(p.WorldAreaCoords + d);
			return n != null && (n.type == NodeType.Empty || n.type == NodeType.BuildLocation);
		});
		Node node = p.HostWorldArea.PlaceNode(type, p.WorldAreaCoords + side);
		if (startGeneration)
			node.OnNewGenerationStarted();
		p.Controller.RefreshPossibleMoves();
		return node;
	}

	static int OpenCells(WorldArea a)
	{
		// Walks every cell in row-major order: index i maps to (i % width, i / width), so with
		// width 10, i = 23 is cell (3, 2).
		return Enumerable.Range(0, a.WorldWidth * a.WorldHeight).Count(i => a.Clouds.IsOpen(new Coords(i % a.WorldWidth, i / a.WorldWidth)));
	}

	[Fact]
	public void ArrowAndClickMoveTheHeroOthersMoveAndTheYearPasses()
	{
		using (new GameHarness())
		{
			Player p = GameHarness.Player;
			// Takes the first side the hero can move to, so the test does not depend on the random
			// map.
			Direction side = Sides.First(d => p.Controller.CanMoveInDirection(d));
			Node target = p.HostWorldArea.GetNodeAt(p.WorldAreaCoords + side);
			GameHarness.Key(KeyOf(side));
			Assert.Same(target, p.HostNode);
			Assert.Equal(1, GameHarness.Game.CurrentYear);

			var others = GameHarness.Game.World.WorldAreas.SelectMany(a => a.Characters).Where(c => c != p).ToList();
			var before = others.Select(c => c.HostNode).ToList();
			// Stepping back by the same side vector gives the hero's original node. Clicking it
			// moves the hero and passes the second year, and at least one other character must
			// have changed node meanwhile.
			Node back = p.HostWorldArea.GetNodeAt(p.WorldAreaCoords - Coords.SideCoords[(int)side - 1]);
			GameHarness.Click(back.transform.position);
			Assert.Same(back, p.HostNode);
			Assert.Equal(2, GameHarness.Game.CurrentYear);
			Assert.Contains(others, c => c.HostNode != before[others.IndexOf(c)]);

			// A tap two cells away is no move.
			GameHarness.Click(p.HostWorldArea.CoordsToPosition(p.WorldAreaCoords + side + side));
			Assert.Same(back, p.HostNode);
			Assert.Equal(2, GameHarness.Game.CurrentYear);
		}
	}

	/// <summary>
	/// Rock yields between 0 and 20 strength and GiantGrave between 30 and 40; Border and Water
	/// hold even at 100.
	/// </summary>
	[Theory]
	[InlineData(NodeType.Rock, 0, false)]
	[InlineData(NodeType.Border, 100, false)]
	[InlineData(NodeType.Water, 100, false)]
	[InlineData(NodeType.GiantGrave, 30, false)]
	[InlineData(NodeType.Rock, 20, true)]
	[InlineData(NodeType.GiantGrave, 40, true)]
	public void BlockingNodesTurnTheHeroAwayUnlessStrongEnough(NodeType type, int strength, bool passes)
	{
		using (new GameHarness())
		{
			Player p = GameHarness.Player;
			p.Strength = strength;
			Direction side;
			Node node = PlaceBeside(type, out side);
			GameHarness.Key(KeyOf(side));
			Assert.Equal(passes, p.HostNode == node);
			// A refused step costs no year, so the year stays 0; a passed one clears a clearable
			// node.
			Assert.Equal(passes ? 1 : 0, GameHarness.Game.CurrentYear);
			if (node is ClearableNode)
				Assert.Equal(passes, ((ClearableNode)node).Cleared);
		}
	}

	// Each node's action as the player steps there with what it asks for (or without it).
	[Theory]
	[InlineData(NodeType.Sand, EquipmentType.Pickaxe, 0, true)]
	[InlineData(NodeType.Sand, EquipmentType.None, 0, false)]
	[InlineData(NodeType.LockedChest, EquipmentType.Key, 0, true)]
	[InlineData(NodeType.LockedChest, EquipmentType.None, 0, false)]
	[InlineData(NodeType.Oasis, EquipmentType.None, 0, true)]
	[InlineData(NodeType.SwordInStone, EquipmentType.None, 70, true)]
	[InlineData(NodeType.SwordInStone, EquipmentType.Flyer, 60, false)]
	[InlineData(NodeType.OfferingPot, EquipmentType.Baby, 0, true)]
	[InlineData(NodeType.Oracle, EquipmentType.Letter, 0, true)]
	public void NodeActionsTakeWhatTheyNeedAndGiveTheirLoot(NodeType type, EquipmentType carried, int strength, bool acts)
	{
		using (new GameHarness())
		{
			Player p = GameHarness.Player;
			// Strength is only raised, never lowered, so the hero keeps the starting value when a
			// case asks for less.
			p.Strength = Mathf.Max(strength, p.Strength);
			if (carried != EquipmentType.None)
				p.ReceiveLoot(LootFactory.Create(carried));
			Direction side;
			Node node = PlaceBeside(type, out side);
			// The loot is read before the step because the action may hand it over.
			Loot loot = node is ClearableNode ? ((ClearableNode)node).Loot : node is Oasis ? ((Oasis)node).Loot : null;
			// A sum of all four stats detects any stat bonus paid, whichever stat it raises.
			int stats = p.Money + p.Fame + p.Strength + p.Life.Lifespan;
			GameHarness.Key(KeyOf(side));
			GameHarness.Wait(2);

			Assert.Same(node, p.HostNode);
			NodeClearedHandler handler = node.GetComponent<NodeClearedHandler>();
			if (handler != null)
				Assert.Equal(acts, handler.Cleared);
			// The carried item must be given up exactly when the node acts; the pickaxe is left
			// out of this check.
			if (carried != EquipmentType.None && carried != EquipmentType.Pickaxe)
				Assert.Equal(!acts, p.HasEquipment(carried));
			if (loot != null)
				Assert.Equal(acts, loot is StatBonus ? p.Money + p.Fame + p.Strength + p.Life.Lifespan != stats : p.Equipment.Contains(loot));
			// No case may log an engine error, whether the node acts or not.
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void AnItemGivenWithFullHandsWaitsOnTheHerosNode()
	{
		using (new GameHarness())
		{
			Player p = GameHarness.Player;
			// The key and the letter fill both item slots, so the oasis item cannot be taken and
			// stays on a loot host of the node.
			p.ReceiveLoot(LootFactory.Create(EquipmentType.Key));
			p.ReceiveLoot(LootFactory.Create(EquipmentType.Letter));
			Direction side;
			Oasis oasis = (Oasis)PlaceBeside(NodeType.Oasis, out side);
			GameHarness.Key(KeyOf(side));
			GameHarness.Wait(1);
			Assert.Contains("Hands Full", GameHarness.Screen);
			Assert.Same(oasis.Loot, oasis.LootHosts.Single().Loot);
		}
	}

	[Fact]
	public void ObservatoryAndLighthouseOpenClouds()
	{
		using (new GameHarness())
		{
			Player p = GameHarness.Player;
			WorldArea area = p.HostWorldArea;
			Direction side;
			PlaceBeside(NodeType.Observatory, out side);
			int open = OpenCells(area);
			GameHarness.Key(KeyOf(side));
			// Arriving at the observatory opens at least four more cloud cells.
			Assert.True(OpenCells(area) >= open + 4);

			// The lighthouse starts without a generation, and the next generation opens more
			// cells.
			PlaceBeside(NodeType.Lighthouse, out side, false);
			open = OpenCells(area);
			GameHarness.Game.AdvanceGeneration();
			Assert.True(OpenCells(area) > open);
		}
	}

	[Fact]
	public void ProducedLootIsPickedUpOnArrivalAndShownOnTheHud()
	{
		using (new GameHarness())
		{
			Player p = GameHarness.Player;
			Direction side;
			Node oracle = PlaceBeside(NodeType.Oracle, out side);
			oracle.GetComponent<LootProducer>().SpawnLoot();
			GameHarness.Key(KeyOf(side));
			// The oracle's spawned loot is taken on arrival: 200 fame, no loot host left and the
			// HUD updated.
			Assert.Equal(200, p.Fame);
			Assert.Empty(oracle.LootHosts);
			Assert.Contains("Fame_Text: \"200\"", GameHarness.Screen);

			// A gift takes an item slot; with both slots full it stays where it lies.
			Node patch = PlaceBeside(NodeType.FlowerPatch, out side);
			LootProducer producer = patch.GetComponent<LootProducer>();
			producer.SpawnLoot();
			GameHarness.Key(KeyOf(side));
			Assert.True(p.HasEquipment(EquipmentType.Gift1));
			Image item1 = GameHarness.Game.FamePanel.transform.parent.Find("Stats/Item1").GetComponent<Image>();
			Assert.True(item1.enabled && item1.sprite == p.Item1.CalloutIcon);

			// The key fills the second slot, so a newly spawned gift cannot be taken: after Space
			// it stays on the patch and the hero keeps two non-trait items.
			p.ReceiveLoot(LootFactory.Create(EquipmentType.Key));
			producer.SpawnLoot();
			GameHarness.Key(KeyCode.Space);
			Assert.Single(patch.LootHosts);
			Assert.Equal(2, p.Equipment.Count(e => e != null && !e.IsTrait));
		}
	}

	[Fact]
	public void HoldOrRightClickShowsNodeDetailsAndTheHudFollowsThePlayer()
	{
		using (new GameHarness())
		{
			Player p = GameHarness.Player;
			Direction side;
			Node rock = PlaceBeside(NodeType.Rock, out side);
			// Button 1, a right click, opens the node page for the rock without a move.
			GameHarness.Click(rock.transform.position, 1);
			Assert.Contains("NodePage/NameText: \"Rock\"", GameHarness.Screen);

			Node home = p.HostNode;
			// A 0.8-second left hold on the hero's node shows its details and passes no year.
			GameHarness.Click(home.transform.position, 0, 0.8f);
			Assert.Equal(0, GameHarness.Game.CurrentYear);
			string screen = GameHarness.Screen;
			Assert.Contains("NodePage/NameText: \"" + home.GetName() + "\"", screen);
			Assert.Contains("NodePage/DescriptionText: \"" + home.GetDescription() + "\"", screen);
			Assert.DoesNotContain("Nodes/", screen);

			Assert.Contains("Stats/Life/Text: \"" + p.Life.RemainingLife + "\"", screen);
			Assert.Equal("icon_" + p.Gender.ToString().ToLower(),
				GameHarness.Game.FamePanel.transform.parent.Find("Stats/Gender").GetComponent<Image>().sprite.name);
			GameHarness.Key(KeyCode.Space);
			// After a turn and a fame gain, the HUD's life and fame text follow the hero's current
			// values.
			p.ReceiveLoot(LootFactory.Create(StatBonusType.Fame, 35));
			Assert.Contains("Stats/Life/Text: \"" + p.Life.RemainingLife + "\"", GameHarness.Screen);
			Assert.Contains("Fame_Text: \"35\"", GameHarness.Screen);
		}
	}

	[Fact]
	public void ThePlayerPageFollowsTheHerosStats()
	{
		using (new GameHarness())
		{
			Player p = GameHarness.Player;
			GameHarness.Press("PlayerTab");
			// With the player page open, a strength gain shows up at once.
			p.ReceiveLoot(LootFactory.Create(StatBonusType.Strength, 4));
			Assert.Contains("PlayerPage/Strength: \"" + p.Strength + "\"", GameHarness.Screen);
		}
	}
}
