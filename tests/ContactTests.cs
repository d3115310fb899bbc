/*
 * Plays levels through the Play helpers and checks what happens when things meet: bullets against
 * obstacles, the craft against items, obstacles and enemy shots, and a boss that ends the level or
 * the game. A removed item or shot is recognised by being parked at x = -200. Frame loops are
 * capped so that a test fails instead of running forever. Results are read from the log, from
 * Show's text, from materials and from the saved preferences file.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ContactTests : Play {
	/// <summary>Steers the craft of the active view into its next item until it is taken.</summary>
	void TakeItem() {
		// The top view is active exactly when the side view's frame renderer is off.
		bool top = !Craft.sideviewFrameRenderer.enabled;
		// Items are named with a view digit, 0 for top and 1 for side, followed by another digit.
		// So "03" is a top item, while a bare "0" does not count.
		Transform item = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name.Length > 1 && t.name[0] == (top ? '0' : '1') && char.IsDigit(t.name[1]))
			.Where(t => t.position.x > Craft.transform.position.x).OrderBy(t => t.position.x).First();
		int taken = Craft.items;
		// Stops at the first frame the count rises, so the following assert also catches taking
		// two items at once.
		for (int frame = 0; frame < 600 && Craft.items == taken; frame++) Steer(item.position, top);
		Assert.Equal(taken + 1, Craft.items);
		Assert.InRange(item.position.x, -200.2f, -199.8f);
	}

	/// <summary>Frames with the top craft at the back, in the lane farthest from the obstacles just ahead.</summary>
	void Dodge(int frames) {
		// The lanes are z = -6, -4, ..., 6. Each frame picks the lane with the largest gap to any
		// ObstacleA from 1.5 behind to 6 ahead of the craft, preferring the nearer lane on ties.
		// For example, with one obstacle at z = 1, lane -6 scores 7 and wins. With none near,
		// every lane scores 0 and the current lane is kept.
		for (int frame = 0; frame < frames; frame++) {
			float x = Craft.transform.position.x;
			float[] near = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name.StartsWith("ObstacleA") && t.position.x > x - 1.5f && t.position.x < x + 6)
				.Select(t => t.position.z).ToArray();
			float lane = Enumerable.Range(-3, 7).Select(i => i * 2f).OrderByDescending(z => near.Length == 0 ? 0 : near.Min(n => Math.Abs(n - z)))
				.ThenBy(z => Math.Abs(z - Craft.transform.position.z)).First();
			Steer(new Vector3(Camera.position.x - 7, 0, lane), true);
		}
	}

	[Fact]
	public void FireShootsInTheActiveViewAlongTheScrollUntilAnObstacleOrPastTheCamera() {
		Begin(levelsUnlocked: 1);
		ToLevelSelect();
		StartLevel(0);
		Run("Fire 30");
		Assert.True(Craft.sideviewFrameRenderer.enabled);
		// Side-view shots travel with their child 100 units out in z, the same offset the side
		// craft has from the top craft.
		Bullet[] flying = Shots(9).Where(b => b.childBullet.position.z == 100).ToArray();
		Assert.InRange(flying.Length, 3, 4);
		Assert.All(flying, b => Assert.True(b.childBullet.collider.enabled && !b.collider.enabled));
		float x = flying.Max(b => b.transform.position.x);
		Run("1");
		// One frame is 1/60 s, so a speed of 40 units per second moves each shot 0.667 units.
		Assert.Equal(x + 40 / 60f, flying.Max(b => b.transform.position.x), 3);
		Run("Switch", "60");
		Assert.All(flying, b => Assert.Equal(-200, b.transform.position.x));

		for (int frame = 0; frame < 600 && !log.ToString().Contains("Positioning!"); frame++) Run("1");
		// Targets the nearest ObstacleA more than 8 units ahead of the camera and flies in its
		// lane until it is within 9 units.
		Transform block = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name.StartsWith("ObstacleA") && t.position.x > Camera.position.x + 8)
			.OrderBy(t => t.position.x).First();
		for (int frame = 0; frame < 600 && block.position.x > Camera.position.x + 9; frame++) Steer(new Vector3(Camera.position.x - 7, 0, block.position.z), true);
		Run("Switch", "Fire", "Fire 8");
		Bullet shot = Shots(9).Single(b => b.transform.position.y == -5);
		float last = 0;
		for (int frame = 0; frame < 60 && shot.transform.position.y == -5; frame++) {
			last = shot.transform.position.x;
			Run("1");
		}
		Assert.Equal(-200, shot.transform.position.x);
		// The last x before parking must lie between the obstacle's near edge and 11 units past
		// the camera, so the shot stopped at the obstacle or left the camera's reach.
		Assert.InRange(last, block.position.x - 1.5f, Camera.position.x + 11);
	}

	[Fact]
	public void FlyingThroughItemsTakesThemTwoAtATime() {
		Begin(levelsUnlocked: 1);
		// The second argument selects the layout; the assertions just below rely on it giving four
		// top items ahead at the start.
		Host.Begin("Loading Scene", 17);
		ToLevelSelect();
		StartLevel(0);
		// this seed's first items: a square of four in the top view, a column either side of the craft
		Transform[] square = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name.StartsWith("0") && t.position.x > 0).ToArray();
		Assert.Equal(4, square.Length);
		Run("180");
		Assert.Equal(4, Craft.itemsTopView);
		Assert.Equal(0, Craft.itemsSideView);
		Assert.All(square, item => Assert.InRange(item.position.x, -200.2f, -199.8f));
		// The full bar is 0.12 × 0.475 = 0.057 wide and fills by one eighteenth per item, so four
		// items give about 0.0127.
		Assert.Equal(0.12f * 0.475f * 4 / 18, Find<PlayerGUI>().itemBarLeft.transform.localScale.x, 5);
	}

	[Fact]
	public void AHitBreaksTheCraftThatHealsAndAHitWhileBrokenEndsTheGame() {
		Begin(levelsUnlocked: 1, difficulty: 0);
		ToLevelSelect();
		StartLevel(0);
		Player craft = Craft;
		AudioSource alert = Find<Sound>().GetComponents<AudioSource>()[2];
		// Switches to the side view when the top view has no item ahead, so that TakeItem finds
		// one.
		if (!UnityEngine.Object.FindObjectsOfType<Transform>().Any(t => t.name.StartsWith("0") && t.position.x > 0)) Run("Switch");
		TakeItem();
		if (craft.sideviewFrameRenderer.enabled) Run("Switch");
		// Waits until both views are healthy before crashing on purpose.
		for (int frame = 0; frame < 300 && !(craft.topHealthy && craft.sideHealthy); frame++) Dodge(1);

		Crash(() => !craft.topHealthy);
		Assert.Same(craft.playerBrokenShader, craft.topPlayerMaterial.shader);
		Assert.True(alert.volume > 0.15f);
		// While broken, the craft's collider is a trigger and passes through. The following dodges
		// show this lasts under 62 frames, and that healing comes between 170 and 185 frames after
		// the hit.
		Assert.True(craft.collider.isTrigger);
		Assert.True(craft.sideHealthy);
		Dodge(62);
		Assert.False(craft.collider.isTrigger);
		Dodge(108);
		Assert.False(craft.topHealthy);
		Dodge(15);
		Assert.True(craft.topHealthy);
		Assert.Same(craft.playerStandardShader, craft.topPlayerMaterial.shader);

		Crash(() => !craft.topHealthy);
		// A second hit while the top view is still broken ends the game. The score taken so far is
		// saved as the highscore and shown.
		Crash(() => Show().Contains("pressXToContinue: PRESS [X] TO CONTINUE"));
		Assert.Contains("highscore " + craft.items + "\n", File.ReadAllText(prefs));
		string screen = Show();
		Assert.Contains("totalScoreText: " + craft.items + "\n", screen);
		Assert.Contains("highscoreText: " + craft.items + "\n", screen);
		Run("Fire", "1");
		Assert.Contains("optionsTextLevel", Show());
	}

	[Fact]
	public void AnEnemyShotIsAHitInItsView() {
		Begin();
		ToLevelSelect();
		StartLevel(0);
		Find<ObstacleManager>().ActivateBoss();
		Transform enemy = Find<Enemy>().transform;
		for (int frame = 0; frame < 900 && Craft.topHealthy; frame++) Steer(new Vector3(Camera.position.x - 7, 0, enemy.position.z), true);
		Assert.False(Craft.topHealthy);
		Assert.True(Craft.sideHealthy);
		Assert.DoesNotContain("UnityEngine.Collision", log.ToString());
		Assert.Contains(Shots(14), b => b.transform.position.x == -200);
	}

	[Fact]
	public void ABossBeatenInBothViewsRaisesTheLevelAndTheNextBossIsItsOwn() {
		Begin(levelsUnlocked: 10, difficulty: 0);
		ToLevelSelect();
		StartLevel(0);
		Find<ObstacleManager>().ActivateBoss();
		PlayerGUI gui = Find<PlayerGUI>();
		Assert.Contains("Launch enemy. Full energy: 15", log.ToString());
		float bar = 0.12f * 0.475f, step = bar / 15;
		// Energy 15 over a bar 0.057 wide gives a step of 0.0038 per point. Every frame both bars
		// must be a whole number of steps (for example 7 points gives 0.0266), so a hit never
		// leaves part of a point.
		for (int frame = 0; frame < 3000 && Find<ObstacleManager>().level == 10; frame++) {
			Fight(1);
			Assert.Equal(0, Math.Round(gui.enemyBarLeft.transform.localScale.x / step, 3) % 1);
			Assert.Equal(0, Math.Round(gui.enemyBarRight.transform.localScale.x / step, 3) % 1);
		}
		Assert.Contains("Remove enemy", log.ToString());

		Assert.Contains("Level 11 unlocked. Data saved.", log.ToString());
		Assert.Contains("levelsUnlocked 11", File.ReadAllText(prefs));
		WorldManager world = Find<WorldManager>();
		Assert.Equal(new[] { 12, 12 }, new[] { world.GetTopWorldType(), world.GetSideWorldType() });
		// The speed is 4.5 + 11 × 0.5 + 0 = 10 for the new level at difficulty 0.
		Assert.Equal(4.5f + 11 * 0.5f + 0, Find<Game>().speed);

		// the new level (index 11) launches the end boss at once, its bar twice as wide, and the
		// craft turns its credit pages
		Assert.Contains("Launch enemy. Full energy: 45", log.ToString());
		Assert.True(Find<Enemy>().IsActive());
		// 0.24 × 0.95 × 0.5 = 0.114, twice the 0.057 of an ordinary boss bar.
		Assert.Equal(0.24f * 0.95f * 0.5f, gui.enemyBarLeft.transform.localScale.x, 5);
		Craft.ShowEndCredits();
		Run("Switch", "1");
		Assert.Contains("tutorialText: MUSIC\n", Show());
	}

	[Fact]
	public void TheEndBossBringsTheCreditsAndThenTheTitle() {
		Begin(difficulty: 0);
		ToLevelSelect();
		// The cheat sequence is up, down, right, left, given three times. It unlocks every level,
		// so moving one step back from the start of the ring reaches the last level.
		for (int i = 0; i < 3; i++) Run("Vertical=1", "1", "Vertical=-1", "1", "Horizontal=1", "1", "Horizontal=-1", "1");
		StartLevel(-1);
		Assert.Contains("Launch enemy. Full energy: 45", log.ToString());
		Fight(9000);
		Assert.Contains("Remove enemy", log.ToString());
		Run("200");
		// Credit music starts between 200 and 250 frames after the boss is removed.
		Assert.DoesNotContain("Play credit music.", log.ToString());
		Run("50");
		Assert.Contains("Play credit music.", log.ToString());
		string[] pages = { "ART", "MUSIC", "PROGRAMMING", "BY", "JORDAN SAMPLE", "THANKS FOR PLAYING", "GOODBYE" };
		foreach (string page in pages) {
			Assert.Contains("tutorialText: " + page + "\n", Show());
			// Switch turns each credit page; after the last page the loading screen returns, and
			// the title follows 260 frames later.
			Run("Switch", "1");
		}
		Assert.NotNull(GameObject.Find("loading"));
		Run("260");
		Assert.NotNull(GameObject.Find("title"));
	}
}
