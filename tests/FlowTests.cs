/*
 * Follows the game's screens from loading through title and level select into play, checking text
 * shown by Show, log lines, materials and time. Calling Host.Begin again restarts the game, so the
 * tests can check that options, unlocked levels and tutorial progress are kept between runs. It
 * also checks pausing, screenshots taken with g, and the acid image effect.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class FlowTests : Play {
	[Fact]
	public void LoadingScreenFadesToWhiteHandsOverToTheTitleAndGoes() {
		Host.Begin("Loading Scene", 1);
		Run("170");
		// By frame 170 a fresh save has been created, but loading has not finished yet.
		Assert.Contains("No savegame available. Creating new.", log.ToString());
		Assert.DoesNotContain("loading finished", log.ToString());
		Run("90");
		// Every log line after "loading finished" is read as a brightness. There must be more than
		// ten, never falling and ending at 1 or above, which means a fade to white.
		string[] fade = log.ToString().Split('\n').SkipWhile(l => l != "loading finished").Skip(1).Where(l => l.Length > 0).ToArray();
		float[] brightness = fade.Select(float.Parse).ToArray();
		Assert.True(brightness.Length > 10 && brightness.Last() >= 1);
		Assert.Equal(brightness.OrderBy(b => b), brightness);
		Assert.Null(GameObject.Find("loading"));
		Assert.NotNull(GameObject.Find("title"));
		Assert.DoesNotContain("Camera", Show());

		// The second start finds the save written by the first run.
		Host.Begin("Loading Scene", 1);
		Run("5");
		Assert.Contains("Data read.", log.ToString());
	}

	[Fact]
	public void TitleEyesAnimateAndAPressSlidesInTheLevelSelect() {
		Begin();
		// 260 frames is the loading time (170 + 90) the test above needs to reach the title.
		Run("260");
		EyeAnimation eyes = Find<EyeAnimation>();
		Vector2 pupil = eyes.eye1Material.GetTextureOffset("_Pupil");
		Run("60");
		Assert.NotEqual(pupil, eyes.eye1Material.GetTextureOffset("_Pupil"));
		Assert.Contains(eyes.eye1Material.color, eyes.colorPalette);
		Assert.Equal(eyes.eye1Material.color, eyes.eye2Material.color);

		Run("Fire", "90");
		string screen = Show();
		foreach (string shown in new[] { "MUSIC ON", "SFX ON", "DIFFICULTY: NORMAL", "optionsTextLevel: 1\n" }) Assert.Contains(shown, screen);
	}

	[Fact]
	public void LevelRingWrapsShowsLockedLevelsAndSnapsBackFromThem() {
		Begin(levelsUnlocked: 2);
		ToLevelSelect();
		Game game = Find<Game>();
		// With levels 0 to 2 open, the selection starts on box 2, shown as level 3.
		Assert.Same(game.levelActiveMaterial, game.levelBox[2].renderer.material);
		// Three steps left go 3, 2, 1 and then wrap round to 12, a locked level.
		Run("Horizontal=-1", "1", "Horizontal=-1", "1", "Horizontal=-1", "1");
		Assert.Contains("optionsTextLevel: 12\n", Show());
		Assert.All(game.levelBox.Skip(3), box => Assert.Same(game.levelLockedMaterial, box.renderer.material));
		Assert.Same(game.levelInactiveMaterial, game.levelBox[0].renderer.material);
		// Starting a locked level does not start play; the selection snaps back to level 3 and no
		// camera appears.
		Run("Start", "60");
		Assert.Contains("optionsTextLevel: 3\n", Show());
		Assert.DoesNotContain("Camera", Show());
		Run("Horizontal=1", "1");
		Assert.Contains("optionsTextLevel: 4\n", Show());
	}

	[Fact]
	public void OptionsToggleCycleAndLastBetweenRuns() {
		Begin();
		ToLevelSelect();
		// Up moves into the options, Start toggles the chosen one, and Horizontal moves between
		// options. Difficulty cycles NORMAL, HARD, EASY.
		Run("Vertical=1", "1", "Start", "1");
		Assert.Contains("Music on: False  SFX on: True", log.ToString());
		Run("Horizontal=1", "1", "Start", "1");
		Assert.Contains("Music on: False  SFX on: False", log.ToString());
		Run("Horizontal=1", "1", "Start", "1");
		Assert.Contains("DIFFICULTY: HARD", Show());
		Run("Start", "1");
		Assert.Contains("DIFFICULTY: EASY", Show());
		Run("Horizontal=-1", "1", "Horizontal=-1", "1", "Start", "1");
		Assert.Contains("MUSIC ON", Show());
		// Down returns to the levels, and right then moves the selection from 1 to 2.
		Run("Vertical=-1", "1", "Horizontal=1", "1");
		Assert.Contains("optionsTextLevel: 2\n", Show());

		Host.Begin("Loading Scene", 1);
		ToLevelSelect();
		string screen = Show();
		foreach (string shown in new[] { "MUSIC ON", "SFX OFF", "DIFFICULTY: EASY" }) Assert.Contains(shown, screen);
	}

	[Fact]
	public void CheatCodeUnlocksEveryLevelForGood() {
		Begin();
		ToLevelSelect();
		for (int i = 0; i < 3; i++) Run("Vertical=1", "1", "Vertical=-1", "1", "Horizontal=1", "1", "Horizontal=-1", "1");
		Assert.Contains("Level 11 unlocked. Data saved.", log.ToString());

		Host.Begin("Loading Scene", 1);
		ToLevelSelect();
		Game game = Find<Game>();
		// After the restart no box is locked, and the selection opens on the last level, 12.
		Assert.DoesNotContain(game.levelBox, box => box.renderer.material == game.levelLockedMaterial);
		Assert.Contains("optionsTextLevel: 12\n", Show());
	}

	[Fact]
	public void FirstLevelTurnsTutorialPagesThenAShortTutorialNextTime() {
		Begin();
		ToLevelSelect();
		Run("Start", "60");
		Assert.Contains("Camera topdown", Show());
		string[] pages = { "PRESS [X] TO SWITCH TO THE SIDE VIEW", "PRESS [X] AGAIN TO SWITCH TO THE TOP VIEW", "FILL THE TWO BARS AT THE TOP BY COLLECTING THINGS [X]", "GOOD LUCK [X]" };
		for (int page = 0; page < 4; page++) {
			Assert.Contains("tutorialText: " + pages[page], Show());
			// The side view must be shown on pages 1 and 3 and hidden on pages 0 and 2. Switch
			// turns the even pages and Fire the odd ones.
			Assert.Equal(page % 2 == 1, Craft.sideviewFrameRenderer.enabled);
			Run(page % 2 == 0 ? "Switch" : "Fire", "5");
		}
		Assert.DoesNotContain("tutorialText", Show());

		Crash(() => Show().Contains("pressXToContinue"));
		Run("Start", "1");
		StartLevel(0);
		// After a crash, starting level 0 again resumes the tutorial at its third page.
		Assert.Contains("tutorialText: " + pages[2], Show());
	}

	[Fact]
	public void AxesFlyTheActiveViewWhileTheCamerasScroll() {
		Begin();
		ToLevelSelect();
		StartLevel(0);
		Player craft = Craft;
		Transform rig = Find<Game>().camerasTransform, top = craft.topviewObject.transform, side = craft.sideviewObject.transform;
		// At the start of level 0 the speed is 6.
		Assert.Equal(5 + 0 + 1, Find<Game>().speed);
		float start = rig.position.x, z = craft.transform.position.z, ahead = craft.transform.position.x - rig.position.x;
		Run("Horizontal=1 20");
		Assert.True(craft.transform.position.z < z - 1);
		Run("Vertical=1 20");
		Assert.True(craft.transform.position.x - rig.position.x > ahead + 1);
		// 40 frames at a speed of 6 per second move the camera rig 6 × 40/60 = 4 units.
		Assert.Equal(start + 6 * 40 / 60f, rig.position.x, 3);

		Run("space", "Vertical=1 Horizontal=-1 30");
		Transform child = craft.playerChild.transform;
		Assert.True(child.position.y > 3);
		// the top craft takes the side craft's x and lane, and keeps its own height
		Assert.Equal(new[] { child.position.x, 0, child.position.z - 100 }, new[] { craft.transform.position.x, craft.transform.position.y, craft.transform.position.z });
		for (int frame = 0; frame < 161; frame++) {
			Run(frame == 60 ? "Switch" : frame < 60 ? "Vertical=-1 Horizontal=-1 1" : "Vertical=1 Horizontal=1 1");
			Vector3 at = craft.transform.position;
			// Whatever input is held, including across the switch at frame 60, the craft stays
			// within about 7.2 units of its view's centre.
			Assert.InRange(at.x, top.position.x - 7.3f, top.position.x + 7.2f);
			Assert.InRange(at.z, top.position.z - 7.2f, top.position.z + 7.2f);
			Assert.InRange(child.position.y, side.position.y - 7.2f, side.position.y + 7.2f);
		}
	}

	[Fact]
	public void StartPausesTimeAndResumesIt() {
		Begin(levelsUnlocked: 1);
		ToLevelSelect();
		StartLevel(0);
		Run("Start");
		float time = Time.time, x = Find<Game>().camerasTransform.position.x;
		Run("30");
		// While paused the time scale is 0, so Time.time and the camera rig stay frozen over 30
		// frames.
		Assert.Equal(0, Time.timeScale);
		Assert.Equal(time, Time.time);
		Assert.Equal(x, Find<Game>().camerasTransform.position.x);
		Assert.Contains("pauseText: PAUSE", Show());
		Run("Start", "30");
		// Resuming adds 30/60 = 0.5 s over the next 30 frames.
		Assert.Equal(time + 30 / 60f, Time.time, 3);
		Assert.DoesNotContain("pauseText", Show());
	}

	[Fact]
	public void GWritesABlankScreenshotIntoThePicturesFolder() {
		// HOME is pointed at a fresh temporary folder that contains Pictures, because the g key is
		// expected to save its screenshot there, named after Time.time.
		string home = Environment.GetEnvironmentVariable("HOME"), folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
		Directory.CreateDirectory(Path.Combine(folder, "Pictures"));
		Environment.SetEnvironmentVariable("HOME", folder);
		try {
			Begin();
			Run("10", "g");
			byte[] png = File.ReadAllBytes(Path.Combine(folder, "Pictures", Time.time + ".png"));
			// These are the first four bytes of the PNG signature that the Application stub
			// writes.
			Assert.Equal(new byte[] { 137, 80, 78, 71 }, png.Take(4));
		}
		finally {
			// Restores HOME and deletes the folder even when an assert fails, so other tests are
			// unaffected.
			Environment.SetEnvironmentVariable("HOME", home);
			Directory.Delete(folder, true);
		}
	}

	[Fact]
	public void AcidEffectBlitsThroughItsMaterialWhileItsCameraIsOn() {
		Begin();
		ToLevelSelect();
		// No blit happens in the level select; one frame after a level starts, the acid effect's
		// material is the only one used.
		Assert.Empty(Host.Blits);
		Run("Start", "1");
		Assert.Equal(new[] { Find<AcidEffect>().acidEffect }, Host.Blits);
	}
}
