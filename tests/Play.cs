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

	/// <summary>One frame with the axes steering the craft of the active view toward a point,
	/// with an offset across the scroll.</summary>
	protected void Steer(Vector3 target, bool top, float offset) {
		Vector3 at = top ? Craft.transform.position : Craft.playerChild.transform.position;
		float across = Mathf.Clamp(top ? (at.z - target.z + offset) * 3 : (target.y + offset - at.y) * 3, -1, 1);
		float along = Mathf.Clamp((target.x - at.x) * 3, -1, 1);
		Run(top ? FormattableString.Invariant($"Horizontal={across} Vertical={along} 1") : FormattableString.Invariant($"Vertical={across} Horizontal={along} 1"));
	}

	/// <summary>Steers the top craft into the next obstacle ahead, while there is one, until the condition holds.</summary>
	protected void Crash(Func<bool> until) {
		for (int frame = 0; frame < 3000 && !until(); frame++) {
			float x = Craft.transform.position.x;
			Transform next = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name.StartsWith("ObstacleA") && t.position.x > x + 0.5f)
				.OrderBy(t => t.position.x).FirstOrDefault();
			if (next == null) Run("1");
			else Steer(next.position, true, 0);
		}
		Assert.True(until());
	}
}
