using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// the stand-in's scene, time and input are global, as the engine's are
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the program as the start does: the scenes of example/, typed command lines and the
/// stand-in's frames, with each test's output and saved preferences kept apart.
/// </summary>
public abstract class Play : IDisposable {
	readonly TextWriter console = Console.Out;
	protected readonly StringWriter log = new StringWriter();
	protected readonly string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");

	protected Play() {
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefs);
		Console.SetOut(log);
		Scenes.Register();
	}

	public void Dispose() {
		Console.SetOut(console);
		File.Delete(prefs);
	}

	/// <summary>Writes a save (Settings keeps its values in statics), then starts the program.</summary>
	protected void Begin(int levelsUnlocked = 0, int difficulty = 1, int highscore = 0) {
		File.WriteAllText(prefs, "active 1\nlevelsUnlocked " + levelsUnlocked + "\nhighscore " + highscore + "\nmusicOn 1\nsfxOn 1\ndifficulty " + difficulty + "\n");
		Host.Begin("Loading Scene", 1);
	}

	protected void Run(params string[] lines) {
		foreach (string line in lines) Program.Run(line);
	}

	protected string Show() {
		var screen = new StringWriter();
		Console.SetOut(screen);
		Program.Show();
		Console.SetOut(log);
		return screen.ToString();
	}

	protected static T Find<T>() where T : Component {
		return UnityEngine.Object.FindObjectsOfType<T>().First();
	}

	/// <summary>From the start through the title to the level select, the ring at the highest unlocked level.</summary>
	protected void ToLevelSelect() {
		Run("260", "Start", "90");
	}

	/// <summary>Turns the ring by that many levels, then starts the level it shows.</summary>
	protected void StartLevel(int turns) {
		for (int i = 0; i < Math.Abs(turns); i++) Run(turns > 0 ? "Horizontal=1" : "Horizontal=-1", "1");
		Run("Start", "60");
	}

	protected static Player Craft { get { return Find<Player>(); } }

	/// <summary>One frame with the axes steering the craft of the active view toward a point.</summary>
	protected void Steer(Vector3 target, bool top) {
		Vector3 at = top ? Craft.transform.position : Craft.playerChild.transform.position;
		float across = Mathf.Clamp(top ? (at.z - target.z) * 3 : (target.y - at.y) * 3, -1, 1);
		float along = Mathf.Clamp((target.x - at.x) * 3, -1, 1);
		Run(top ? FormattableString.Invariant($"Horizontal={across} Vertical={along} 1") : FormattableString.Invariant($"Vertical={across} Horizontal={along} 1"));
	}

	protected static Bullet[] Shots(int layer) {
		return UnityEngine.Object.FindObjectsOfType<Bullet>().Where(b => b.gameObject.layer == layer).ToArray();
	}

	protected static Transform Camera { get { return Craft.topviewObject.transform; } }

	readonly System.Collections.Generic.Dictionary<Bullet, Vector3> seen = new System.Collections.Generic.Dictionary<Bullet, Vector3>();

	/// <summary>One frame steering the active view's craft behind the enemy, that far off its line
	/// of fire, in a lane that no enemy shot crosses (its track from now to the craft's x) on the way.</summary>
	protected void Chase(float offset) {
		bool top = !Craft.sideviewFrameRenderer.enabled;
		Func<Vector3, float> across = p => top ? p.z : p.y;
		Vector3 at = top ? Craft.transform.position : Craft.playerChild.transform.position;
		Vector3 enemy = top ? Find<Enemy>().transform.position : Find<Enemy>().childEnemy.position;
		var tracks = new System.Collections.Generic.List<float[]>();
		foreach (Bullet b in Shots(14)) {
			Vector3 p = top ? b.transform.position : b.childBullet.position, before;
			Vector3 v = seen.TryGetValue(b, out before) ? (p - before) * 60 : Vector3.zero;
			seen[b] = p;
			float closing = Find<Game>().speed - v.x, t = (p.x - at.x) / Math.Max(closing, 0.1f);
			if (p.x > at.x - 1.5f && t < 1) tracks.Add(new[] { across(p), across(p) + across(v) * Math.Max(t, 0) });
		}
		float here = across(at);
		Func<float, float[], bool> near = (lane, s) => lane > Math.Min(s[0], s[1]) - 1.2f && lane < Math.Max(s[0], s[1]) + 1.2f;
		Func<float, bool> clear = lane => !tracks.Any(s => near(lane, s)) && (Math.Abs(enemy.x - at.x) > 2.5f || Math.Abs(lane - across(enemy)) > 2);
		// no track may lie between the craft and the lane it makes for: one it is near, it leaves on its own side
		Func<float, bool> open = lane => !tracks.Any(s => Math.Max(s[0], s[1]) > Math.Min(lane, here) - (near(here, s) ? 0 : 1.2f)
			&& Math.Min(s[0], s[1]) < Math.Max(lane, here) + (near(here, s) ? 0 : 1.2f));
		float aim = across(enemy) - Math.Sign(across(enemy)) * offset;
		float[] lanes = Enumerable.Range(-28, 57).Select(i => i / 4f).Where(clear).OrderBy(lane => open(lane) ? 0 : 1).ThenBy(lane => Math.Abs(lane - (open(lane) ? aim : here))).ToArray();
		float to = lanes.Length > 0 ? lanes[0] : here;
		Steer(new Vector3(Math.Min(enemy.x - 3, Camera.position.x - 7), to, to), top);
	}

	/// <summary>Fights the launched enemy until it is gone: the active view chases it while healthy,
	/// hands over to the other view when broken or when the enemy is beaten in it, and keeps away
	/// while both are broken.</summary>
	protected void Fight(int frames) {
		PlayerGUI gui = Find<PlayerGUI>();
		for (int frame = 0; frame < frames && Find<Enemy>().IsActive(); frame++) {
			bool top = !Craft.sideviewFrameRenderer.enabled;
			bool healthy = top ? Craft.topHealthy : Craft.sideHealthy, otherHealthy = top ? Craft.sideHealthy : Craft.topHealthy;
			bool beaten = (top ? gui.enemyBarLeft : gui.enemyBarRight).transform.localScale.x == 0;
			bool otherBeaten = (top ? gui.enemyBarRight : gui.enemyBarLeft).transform.localScale.x == 0;
			if (!otherBeaten && (beaten || (!healthy && otherHealthy))) Run("Switch");
			else Chase(healthy ? 0.9f : 5);
		}
	}

	/// <summary>Steers the top craft into the next obstacle ahead, while there is one, until the condition holds.</summary>
	protected void Crash(Func<bool> until) {
		for (int frame = 0; frame < 3000 && !until(); frame++) {
			float x = Craft.transform.position.x;
			Transform next = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name.StartsWith("ObstacleA") && t.position.x > x + 0.5f)
				.OrderBy(t => t.position.x).FirstOrDefault();
			if (next == null) Run("1");
			else Steer(next.position, true);
		}
		Assert.True(until());
	}
}
