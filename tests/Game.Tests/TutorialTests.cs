using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TutorialTests
{
	static void Ok() { GameHarness.Press("OKButton"); }
	static void Key(KeyCode key) { GameHarness.Key(key); }

	// Play's `type`: the first active input field gets the text.
	static void Type(string text)
	{
		foreach (InputField f in UnityEngine.Object.FindObjectsOfType<InputField>())
		{
			if (f.enabled && f.interactable)
			{
				f.text = text;
				Engine.Run(1.5f);
				return;
			}
		}
		throw new InvalidOperationException("No active input field");
	}

	// The mate the town offers is chosen (a second click confirms), named and its board flipped.
	static void Mate(string childName)
	{
		GameHarness.Press("Option1");
		GameHarness.Press("Option1");
		GameHarness.Wait(10);
		Type(childName);
		Ok();
	}

	static void FlipAndWait()
	{
		for (int i = 1; i <= 5; i++)
			GameHarness.Press("FlipCard" + i);
		GameHarness.Wait(12);
	}

	// Tutorial1, as its messages ask: it ends when the hero sets off to the build location.
	static void FollowTutorial1()
	{
		Ok();                                   // My Child
		Key(KeyCode.RightArrow);                // MOVEMENT
		Key(KeyCode.RightArrow);                // LIFE & DEATH
		Ok();                                   // GAME GOAL
		Key(KeyCode.RightArrow);                // the forest's fame
		Assert.Equal(100, GameHarness.Player.Fame);
		Ok();
		Key(KeyCode.RightArrow);
		Ok();                                   // ENEMIES
		GameHarness.Click(new Vector2(1, -1), 1); // inspect the troll's cell: COMBAT
		Key(KeyCode.RightArrow);
		Ok();                                   // COMBAT RULES
		GameHarness.Press("AttackButton");
		GameHarness.Wait(2);
		Ok();                                   // VICTORY!
		GameHarness.Wait(8);
		Key(KeyCode.RightArrow);
		Key(KeyCode.RightArrow);                // the town: its tribute
		Assert.Equal(300, GameHarness.Player.Money);
		GameHarness.Press("EnterButton");
		Ok();                                   // FINDING A MATE
		Mate("Aldo");
		Ok();                                   // PARENTING BOARD
		FlipAndWait();
		Key(KeyCode.RightArrow);
	}

	[Fact]
	public void Tutorial1CanBeFollowedToItsEnd()
	{
		using (new GameHarness("Tutorial"))
		{
			FollowTutorial1();
			Assert.Equal("Aldo", GameHarness.Player.Name);
			Assert.IsType<BuildLocation>(GameHarness.Player.HostNode);
			Assert.False(GameHarness.Game.World.GetComponentInChildren<Tutorial1>(true).enabled);
			Assert.True(GameHarness.Game.World.GetComponentInChildren<Tutorial2>(true).enabled);
			Assert.Contains("Title: \"BUILD LOCATIONS\"", GameHarness.Screen);
			Assert.Equal(1300, GameHarness.Player.Money);   // tribute and the tutorial bonus
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void Tutorial2CanBeFollowedToItsEndAndStartsTheGame()
	{
		using (new GameHarness("Tutorial"))
		{
			FollowTutorial1();
			Ok();
			Assert.Equal(1, GameHarness.Game.BuildBar.transform.Find("BuildButtons").childCount);
			GameHarness.Press("Farm");
			Town town = GameHarness.Player.HostWorldArea.Towns[0];
			Assert.Equal(800, GameHarness.Player.Money);
			Assert.Equal(1000, ((StatBonus)town.Mates[0].MateRequirement).Value);
			Ok();                               // A MATE APPEARED IN TOWN!
			Ok();                               // GOAL: FIND GOLD
			Assert.Contains("GoalPanel/Text: \"Goal: find 1000 gold\"", GameHarness.Screen);
			Key(KeyCode.UpArrow);
			Key(KeyCode.DownArrow);             // two years on: QUESTS
			GameHarness.Wait(1);
			Ok();
			GameHarness.Wait(2);                // PLANNING AHEAD: the view is back from the ruin
			GameHarness.Drag(new Vector2(4, -1), new Vector2(0, -1));
			Assert.Contains("Title: \"PLAYER FOCUS\"", GameHarness.Screen);
			GameHarness.Press("PlayerTab");
			foreach (KeyCode key in new[] { KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.LeftArrow, KeyCode.LeftArrow })
			{
				Key(key);                       // two forests of 100 gold
				GameHarness.Wait(2);
			}
			Assert.Contains("Title: \"IN LOVE\"", GameHarness.Screen);
			Ok();
			Ok();                               // HERO'S DILEMMA
			Key(KeyCode.DownArrow);
			Key(KeyCode.DownArrow);
			Key(KeyCode.RightArrow);
			Assert.Same(town, GameHarness.Player.HostNode);
			GameHarness.Press("EnterButton");
			Ok();                               // MILESTONES
			Mate("Bea");
			FlipAndWait();
			Assert.False(GameControl.Instance.Tutorial);
			Assert.IsNotType<TutorialWorld>(GameHarness.Game.World);
			Key(KeyCode.RightArrow);
			Assert.Equal(1, GameHarness.Game.CurrentYear);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void AMoveTheLessonDoesNotAllowShowsItsMessage()
	{
		using (new GameHarness("Tutorial"))
		{
			Ok();
			Node start = GameHarness.Player.HostNode;
			Key(KeyCode.UpArrow);
			Assert.Same(start, GameHarness.Player.HostNode);
			Assert.Equal(0, GameHarness.Game.CurrentYear);
			Assert.Contains("Toast/Message: \"Move to the space on your right.\"", GameHarness.Screen);
			Key(KeyCode.RightArrow);
			Assert.Equal(1, GameHarness.Game.CurrentYear);
		}
	}

	[Fact]
	public void TheSkipButtonEndsTheTutorialAndStartsTheGame()
	{
		using (new GameHarness("Tutorial"))
		{
			GameHarness.Press("SkipTutorialButton");
			Assert.False(GameControl.Instance.Tutorial);
			Assert.DoesNotContain("Tutorial/", GameHarness.Screen);
			Assert.IsAssignableFrom<Town>(GameHarness.Player.HostNode);
			Key(KeyCode.RightArrow);
			Assert.Equal(1, GameHarness.Game.CurrentYear);
			Assert.Empty(Engine.Errors);
		}
	}
}
