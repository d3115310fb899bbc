/*
 * Checks two save rules: stored progress and highscore only ever rise, and the level-select cheat
 * code counts only an unbroken run of directions.
 */
using System.IO;
using Xunit;

public class RuleTests : Play {
	[Fact]
	public void ProgressAndHighscoreOnlyRise() {
		Begin(levelsUnlocked: 3, highscore: 20);
		Run("10");
		// At or below the saved level 3, unlocking neither writes nor changes the maximum; a
		// highscore equal to the saved 20 is refused.
		Settings.UnlockLevel(3);
		Settings.UnlockLevel(2);
		Assert.False(Settings.SaveHighscore(20));
		Assert.DoesNotContain("Writing data.", log.ToString());
		Assert.Equal(3, Settings.GetMaxLevel());
		Assert.True(Settings.SaveHighscore(21));
		Settings.UnlockLevel(4);
		Assert.Contains("Level 4 unlocked. Data saved.", log.ToString());
		Assert.Contains("levelsUnlocked 4\n", File.ReadAllText(prefs));
		Assert.Contains("highscore 21\n", File.ReadAllText(prefs));
	}

	[Fact]
	public void AWrongDirectionRestartsTheCheatCode() {
		Begin();
		ToLevelSelect();
		// Up, down, right, left repeated; the third round's second right breaks it. After that,
		// two clean rounds unlock nothing and only the third does.
		for (int i = 0; i < 2; i++) Run("Vertical=1", "1", "Vertical=-1", "1", "Horizontal=1", "1", "Horizontal=-1", "1");
		Run("Vertical=1", "1", "Vertical=-1", "1", "Horizontal=1", "1", "Horizontal=1", "1");
		for (int i = 0; i < 2; i++) Run("Vertical=1", "1", "Vertical=-1", "1", "Horizontal=1", "1", "Horizontal=-1", "1");
		Assert.DoesNotContain("unlocked", log.ToString());
		Run("Vertical=1", "1", "Vertical=-1", "1", "Horizontal=1", "1", "Horizontal=-1", "1");
		Assert.Contains("Level 11 unlocked. Data saved.", log.ToString());
	}
}
