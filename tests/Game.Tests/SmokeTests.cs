using UnityEngine;
using Xunit;

public class SmokeTests
{
	[Fact]
	public void NewGameStartsWithTheHeroInATown()
	{
		using (new GameHarness())
		{
			Assert.IsAssignableFrom<Town>(GameHarness.Player.HostNode);
			GameHarness.Key(KeyCode.RightArrow);
			Assert.Equal(1, GameHarness.Game.CurrentYear);
		}
	}
}
