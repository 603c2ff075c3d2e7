/*
 * Starts a fresh game and checks the first lines of the "show" command: map view, 1000 coins less
 * the 300 spent, and full lives.
 */
using UnityEngine;
using Xunit;

public class StartTests {
	[Fact]
	public void TheGameStartsAtTheMapWithTheManagersCoinsAndLives() {
		TestScene.Start();
		UserManager.GetInstance().UseCorns(300);
		string show = Commands.Run("show");
		Assert.StartsWith("view: map\ncoins: 700  lives: 5/5\n", show);
		Assert.Contains("map: centred on Stage1", show);
		Assert.Empty(Host.Exceptions);
	}
}
