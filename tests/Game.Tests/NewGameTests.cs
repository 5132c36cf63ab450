/*
 * Starts a game through the harness and checks what generation leaves: the world's areas, the doom
 * tower, and the hero placed in and owning its home town at year zero.
 */
using System.Linq;
using Xunit;

public class NewGameTests
{
	[Fact]
	public void ANewGameGeneratesTheWorldAndStartsTheHeroInItsHomeTown()
	{
		using (new GameHarness())
		{
			Player player = GameHarness.Player;
			Assert.Equal(6, GameHarness.Game.World.WorldAreas.Length);
			// Walks every index i as x = i % width, y = i / width and counts non-null nodes; a
			// full grid gives width * height.
			Assert.All(GameHarness.Game.World.WorldAreas, a => Assert.Equal(a.WorldWidth * a.WorldHeight, Enumerable.Range(0, a.WorldWidth * a.WorldHeight).Count(i => a.GetNodeAt(i % a.WorldWidth, i / a.WorldWidth) != null)));
			Assert.Equal(4, GameHarness.Game.World.WorldAreas.OfType<IslandWorldArea>().Single().MaxFodder);
			Assert.NotNull(GameHarness.Game.DoomTower);
			Assert.Same(player.HomeTown, player.HostNode);
			Assert.Same(player, player.HomeTown.Owner);
			Assert.Equal(0, GameHarness.Game.CurrentYear);
			Assert.Contains("Fame_Text: \"0\"", GameHarness.Screen);
		}
	}
}
