/*
 * Checks that saving and continuing reproduce a game exactly, that a dead last hero leads to the
 * game-over totals and then a fresh game, and that the credits and language menus behave. State
 * renders the whole game as one string, using Who for each character and Bytes for what nodes
 * write. A test captures that string before GameHarness.Restart and compares it after. Before
 * restarting, tests either let a turn end, which saves, or call SaveLoadManager.SaveGame on slot 0
 * themselves. Some tests swap Engine.LogWriter to collect log lines and then put the previous
 * writer back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using I2.Loc;
using UnityEngine;
using Xunit;

public class SaveAndMenusTests
{
	/// <summary>
	/// One line per character: name, strength/damage, money, fame, birth year+lifespan, then each
	/// equipment slot's type or "-" for an empty slot, so any changed stat or item makes two State
	/// strings differ.
	/// </summary>
	static string Who(Character c)
	{
		string s = c.Name + " " + c.Strength + "/" + c.Damage + " $" + c.Money + " f" + c.Fame + " " + c.Life.BirthYear + "+" + c.Life.Lifespan;
		foreach (Equipment e in c.Equipment)
			s += " " + (e == null ? "-" : e.Type.ToString());
		return s;
	}

	/// <summary>
	/// Runs a save callback into an in-memory BinaryWriter and returns the bytes as Base64 so saved
	/// data compares as text; the flush comes before reading the stream so buffered bytes are
	/// included.
	/// </summary>
	static string Bytes(Action<BinaryWriter> save)
	{
		MemoryStream m = new MemoryStream();
		BinaryWriter w = new BinaryWriter(m);
		save(w);
		w.Flush();
		return Convert.ToBase64String(m.ToArray());
	}

	// Year, hero, every node (type, shown, cleared, loot, quest, characters) and the quests; with
	// nodeBytes also what each node saves (of towns only the next tribute year: a load rebuilds
	// their type and mates).
	static string State(bool nodeBytes)
	{
		GameManager g = GameManager.Instance;
		StringBuilder sb = new StringBuilder("year " + g.CurrentYear + " gen " + g.CurrentGeneration + " " + Who(g.Player)
			+ " " + g.Player.Gender + " at " + g.Player.HostNode.transform.position + "\n");
		foreach (WorldArea a in g.World.WorldAreas)
		{
			sb.AppendLine(a.name + " " + a.IsDiscovered + " " + a.Quests.Count);
			// Rows then columns, so the output order is fixed and two runs line up cell by cell.
			for (int y = 0; y < a.WorldHeight; y++)
				for (int x = 0; x < a.WorldWidth; x++)
				{
					Node n = a.GetNodeAt(x, y);
					NodeClearedHandler h = n.GetComponent<NodeClearedHandler>();
					sb.Append(x + "," + y + " " + n.type + " " + n.gameObject.activeSelf + (h != null && h.Cleared ? " cleared" : "")
						+ " loot " + n.LootHosts.Count + " " + (n.Quest == null ? "" : n.Quest.Type.ToString()));
					foreach (Character c in n.Characters)
						sb.Append(" | " + Who(c));
					// Non-town nodes add both save streams only when nodeBytes is set, while towns
					// add their LootProducer bytes whatever nodeBytes is.
					if (nodeBytes && !(n is Town))
						sb.Append(" " + Bytes(n.SaveObjects) + " " + Bytes(n.SaveConnections));
					else if (n is Town)
						sb.Append(" tribute " + Bytes(n.GetComponent<LootProducer>().Save));
					sb.AppendLine();
				}
		}
		Quest q;
		// Reads quests by index until GetQuestAt returns null, so the list ends at the first
		// missing index.
		for (int i = 0; (q = g.QuestManager.GetQuestAt(i)) != null; i++)
			sb.AppendLine(q.Type + " " + q.Complete + " " + q.Discovered);
		return sb.ToString();
	}

	[Fact]
	public void ContinueRestoresTheSameGameAndTeardownLogsNoError()
	{
		using (GameHarness h = new GameHarness(seed: 2))
		{
			Player p = GameHarness.Player;
			// The battleaxe puts an item in the hero's slots, so the compared state covers
			// equipment too.
			p.ReceiveLoot(LootFactory.Create(EquipmentType.Battleaxe1));
			// A forest on a free side cell, with money lying on it: stepping there takes both.
			Direction side;
			Node forest = MapTests.PlaceBeside(NodeType.Forest, out side);
			forest.AddLoot(LootFactory.Create(StatBonusType.Money, 300));
			int money = p.Money;
			GameHarness.Key(MapTests.KeyOf(side));
			Assert.Same(forest, p.HostNode);
			// At least 300 more: the money placed on the forest must arrive, and other gains may
			// come with it.
			Assert.True(p.Money >= money + 300);
			Assert.True(forest.GetComponent<NodeClearedHandler>().Cleared);
			// The turn ends, and the game is saved, once the forest's loot has reached the hero.
			GameHarness.Wait(3);
			// Taken without node bytes, so it compares the world as seen after a continue.
			string before = State(false);

			List<string> log = new List<string>();
			// Collects every log line during the restart so an exception logged while tearing down
			// and reloading fails the test; the finally block restores the previous writer.
			Action<string> writer = Engine.LogWriter;
			Engine.LogWriter = log.Add;
			try
			{
				using (h.Restart())
				{
					Assert.DoesNotContain(log, l => l.Contains("Exception"));
					Assert.Equal(before, State(false));
					Assert.Empty(Engine.Errors);
				}
			}
			finally
			{
				Engine.LogWriter = writer;
			}
		}
	}

	[Fact]
	public void AnOasisNotDugGivesItsItemAfterAContinue()
	{
		using (GameHarness h = new GameHarness(seed: 2))
		{
			Player p = GameHarness.Player;
			Direction side;
			Oasis oasis = (Oasis)MapTests.PlaceBeside(NodeType.Oasis, out side);
			// The oasis's loot as Base64, to compare with the loot the reloaded oasis holds.
			string loot = Bytes(w => LootFactory.Save(oasis.Loot, w));
			// No turn has passed, so the placed oasis is saved here to slot 0, with empty rig
			// arrays.
			SaveLoadManager.SaveGame(0, new GameSaveInfo { PlayerRigIndices = new sbyte[0], PlayerRigColors = new Color32[0] });

			using (h.Restart())
			{
				p = GameHarness.Player;
				// The hero and oasis are looked up again after the restart, the oasis at the same
				// side offset from the hero.
				oasis = (Oasis)p.HostWorldArea.GetNodeAt(p.WorldAreaCoords + side);
				Assert.Equal(loot, Bytes(w => LootFactory.Save(oasis.Loot, w)));
				int year = GameHarness.Game.CurrentYear;
				GameHarness.Key(MapTests.KeyOf(side));
				GameHarness.Wait(3);
				Assert.Same(oasis, p.HostNode);
				Assert.True(oasis.GetComponent<NodeClearedHandler>().Cleared);
				Assert.Empty(Engine.Errors);
				// Moving onto the oasis ends exactly one turn, so the year goes up by one.
				Assert.Equal(year + 1, GameHarness.Game.CurrentYear);
			}
		}
	}

	[Theory]
	[InlineData(1)]
	[InlineData(3)]
	[InlineData(4)]
	public void EveryNodeTypeSurvivesSaveAndLoad(int seed)
	{
		using (GameHarness h = new GameHarness(seed: seed))
		{
			// Every node type with a prefab under Resources "Nodes/", except the doom tower and
			// lairs, is placed once.
			List<NodeType> types = new List<NodeType>();
			foreach (NodeType t in Enum.GetValues(typeof(NodeType)))
				if (Resources.Load<GameObject>("Nodes/" + t) != null && t != NodeType.DoomTower && t != NodeType.Lair)
					types.Add(t);
			// Places the types in order on empty, unoccupied cells away from the outer ring of
			// each area; k counts placements and stops the inner loop once every type is used.
			int k = 0;
			foreach (WorldArea a in GameHarness.Game.World.WorldAreas)
				for (int y = 1; y < a.WorldHeight - 1; y++)
					for (int x = 1; x < a.WorldWidth - 1 && k < types.Count; x++)
						if (a.GetNodeAt(x, y).type == NodeType.Empty && a.GetNodeAt(x, y).Characters.Count == 0)
							a.PlaceNode(types[k++], x, y);
			// Fails if the areas held fewer free inner cells than there are types.
			Assert.Equal(types.Count, k);
			// Closes every node and reopens only the hero's neighbours, so visibility is the same
			// known set before the save and after the load.
			GameHarness.Game.World.CloseAll();
			GameHarness.Player.HostWorldArea.OpenNeighbors(GameHarness.Player.WorldAreaCoords);
			SaveLoadManager.SaveGame(0, new GameSaveInfo { PlayerRigIndices = new sbyte[0], PlayerRigColors = new Color32[0] });
			string before = State(true);

			using (h.Restart())
			{
				Assert.Empty(Engine.Errors);
				// With node bytes on, each non-town node's saved objects and connections must also
				// match after loading.
				Assert.Equal(before, State(true));
			}
		}
	}

	[Fact]
	public void LastHeroDyingShowsTheTotalsSharesAndANewGameFollows()
	{
		using (GameHarness h = new GameHarness(seed: 5))
		{
			Player p = GameHarness.Player;
			p.ReceiveLoot(LootFactory.Create(StatBonusType.Money, 700));
			// Lifespan one past the current age; the two turns below leave the hero dead.
			p.Life.Lifespan = p.Life.Age + 1;
			GameHarness.Key(KeyCode.Space);
			GameHarness.Key(KeyCode.Space);

			Assert.True(p.Dead);
			// With the last hero dead, slot 0's save file must no longer exist.
			Assert.False(File.Exists(Path.Combine(h.DataPath, "save0.dat")));
			string screen = GameHarness.Screen;
			Assert.Contains("GameOverMenu/StatsPanel/Total Years: \"" + GameHarness.Game.CurrentYear + "\"", screen);
			Assert.Contains("GameOverMenu/StatsPanel/Total Money: \"700\"", screen);
			// The slot's totals still record the dead hero's fame though its save file is gone.
			Assert.Equal(p.Fame, SaveLoadManager.LoadGameSaveInfo(0).TotalFame);

			List<string> log = new List<string>();
			Action<string> writer = Engine.LogWriter;
			// Collects log lines while Share is pressed, to find the share call that names the
			// written screenshot.
			Engine.LogWriter = log.Add;
			GameHarness.Press("ShareButton");
			Engine.LogWriter = writer;
			Assert.True(File.Exists(Path.Combine(h.DataPath, "screenshot.png")));
			Assert.Contains(log, l => l.StartsWith("NativeShare") && l.Contains("screenshot.png"));

			using (h.Restart())
			{
				// After a game over the restart begins a new game instead of continuing: year 0
				// and a living hero.
				Assert.Equal(0, GameHarness.Game.CurrentYear);
				Assert.False(GameHarness.Player.Dead);
				Assert.DoesNotContain("GameOverMenu", GameHarness.Screen);
			}
		}
	}

	[Fact]
	public void SaveSlotsWithoutAGameStartFreshAndShowEmptyTotals()
	{
		using (GameHarness h = new GameHarness(seed: 5))
		{
			// Slot 7 was never written, so its info comes back with zero totals and no rig
			// indices.
			GameSaveInfo empty = SaveLoadManager.LoadGameSaveInfo(7);
			Assert.Equal(0, empty.TotalYears + empty.TotalFame + empty.PlayerRigIndices.Length);

			// One turn passes so slot 0 holds a save, which is then overwritten with four bytes
			// that do not make a game.
			GameHarness.Key(KeyCode.Space);
			File.WriteAllBytes(Path.Combine(h.DataPath, "save0.dat"), new byte[] { 99, 0, 0, 0 });
			using (h.Restart())
			{
				// The overwritten slot makes the restart begin a fresh game at year 0 without
				// logging an error.
				Assert.Equal(0, GameHarness.Game.CurrentYear);
				Assert.Empty(Engine.Errors);
			}
		}
	}

	[Fact]
	public void CreditsPagesMoveForwardAndBackAndWrap()
	{
		using (new GameHarness("Credits"))
		{
			// Four pages in a ring: Next from page 1 shows 2, Previous twice from 2 wraps past 1
			// to 4, and Next from 4 wraps to 1.
			Assert.Contains("Page1/Heading", GameHarness.Screen);
			GameHarness.Press("NextButton");
			Assert.Contains("Page2/Heading", GameHarness.Screen);
			Assert.DoesNotContain("Page1/", GameHarness.Screen);
			GameHarness.Press("PreviousButton");
			GameHarness.Press("PreviousButton");
			Assert.Contains("Page4/Heading", GameHarness.Screen);
			GameHarness.Press("NextButton");
			Assert.Contains("Page1/Heading", GameHarness.Screen);
		}
	}

	[Fact]
	public void LanguageButtonsSwitchOnlyToALanguageTheTableHolds()
	{
		using (new GameHarness(seed: 5))
		{
			try
			{
				// Clicking the home node with button 1 opens the node page whose rendered text is
				// compared before and after switching.
				Vector2 home = GameHarness.Player.HostNode.transform.position;
				GameHarness.Click(home, 1);
				string english = GameHarness.Screen;
				GameHarness.Press("Language French");
				Assert.Equal("French", LocalizationManager.CurrentLanguage);
				GameHarness.Click(home, 1);
				Assert.NotEqual(english, GameHarness.Screen);
				Assert.Contains("NodePage/NameText: \"" + GameHarness.Player.HostNode.GetName() + "\"", GameHarness.Screen);
				// The node name comes out differently in French: the French screen shows it and
				// the English one does not.
				Assert.DoesNotContain("NodePage/NameText: \"" + GameHarness.Player.HostNode.GetName() + "\"", english);
				Assert.Contains("PlayerTab/Text: \"Joueur\"", GameHarness.Screen);
				GameHarness.Press("Language English");
				GameHarness.Click(home, 1);
				// Switching back must restore the English screen exactly.
				Assert.Equal(english, GameHarness.Screen);

				// A language the table lacks leaves the current one.
				SetLanguage lacking = UnityEngine.Object.FindObjectsOfType<SetLanguage>()[0];
				lacking._Language = "German";
				lacking.ApplyLanguage();
				Assert.Equal("English", LocalizationManager.CurrentLanguage);
			}
			finally
			{
				// Resets to English even when an assert fails, so later tests do not start in
				// French.
				LocalizationManager.CurrentLanguage = "English";
			}
		}
	}
}
