/*
 * Drives the game for a few frames, then calls single game methods directly and checks their
 * visible results. The methods covered are floating score numbers and their pool, accelerometer
 * calibration, the mapping from world types to a level, and the blinking of the craft's sprite,
 * which is read back through texture offsets.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class CallTests : Play {
	/// <summary>
	/// Compares squared distance with 0.01, so the vectors pass when they are less than 0.1 apart;
	/// an error of 0.05 on each axis gives 0.0075 and passes.
	/// </summary>
	static void Near(Vector3 expected, Vector3 actual) {
		Vector3 d = expected - actual;
		Assert.True(d.x * d.x + d.y * d.y + d.z * d.z < 0.01f, expected + " expected, got " + actual);
	}

	[Fact]
	public void ShowNumberRisesAlongItsUpAxisFadesAndReusesTheOldestSlot() {
		Begin();
		Run("10");
		plusNumberManager numbers = Find<plusNumberManager>();
		// The first call is flagged true and the second false; the asserts below expect the first
		// to be turned to (90, 90, 0) and the second to stay unrotated.
		numbers.ShowNumber(new Vector3(3, 4, 5), true, 7);
		numbers.ShowNumber(new Vector3(3, 4, 100), false, 8);
		TextMesh top = UnityEngine.Object.FindObjectsOfType<TextMesh>().Single(t => t.text == "7");
		TextMesh side = UnityEngine.Object.FindObjectsOfType<TextMesh>().Single(t => t.text == "8");
		Near(new Vector3(90, 90, 0), top.transform.eulerAngles);
		Near(Vector3.zero, side.transform.eulerAngles);
		Run("1");
		// After one frame the turned number has moved only along x and the unrotated one only
		// along y, so each rises along its own up axis.
		Assert.True(top.transform.position.x > 3.1f);
		Near(new Vector3(top.transform.position.x, 4, 5), top.transform.position);
		Assert.True(side.transform.position.y > 4.1f);
		Near(new Vector3(3, side.transform.position.y, 100), side.transform.position);
		// Ninety more frames are enough for both to fade out and be parked at the same resting
		// point.
		Run("90");
		Near(new Vector3(-50, 0, 10), top.transform.position);
		Near(new Vector3(-50, 0, 10), side.transform.position);

		// The asserts require the fifth of these five numbers to land in the slot that showed 7,
		// and none of them in the slot that showed 8.
		for (int value = 9; value < 14; value++) numbers.ShowNumber(Vector3.zero, true, value);
		Assert.Equal("13", top.text);
		Assert.Equal("8", side.text);
	}

	[Fact]
	public void CalibratingAtATiltMapsThatTiltBackToLyingFlat() {
		Begin();
		Run("10");
		// Input.acceleration reads this tilt, which has length 1 like lying flat, (0, 0, -1).
		Host.tilt = new Vector3(0.6f, 0, -0.8f);
		Craft.CalibrateAccelerometer();
		Near(new Vector3(0, 0, -1), Craft.FixedinputVector(Input.acceleration));
		// Flat maps to the tilt with x negated, which is the inverse of the calibration turn.
		Near(new Vector3(-0.6f, 0, -0.8f), Craft.FixedinputVector(new Vector3(0, 0, -1)));
	}

	[Fact]
	public void WorldTypesGiveTheLevelThatShowsThem() {
		Assert.Equal(2, Settings.WorldTypesToLevel(2, 3));
		Assert.Equal(10, Settings.WorldTypesToLevel(10, 11));
		// Each level pairs an even top type with an odd side type. For example, level 3 gives 2
		// and 5, level 4 gives 4 and 5, and level 10 gives 10 and 11.
		for (int level = 0; level < 11; level++) Assert.Equal(level, Settings.WorldTypesToLevel(level / 2 * 2, (level + 1) / 2 * 2 + 1));
	}

	[Fact]
	public void ABlinkingSpriteShowsTheBlinkRowOnTheFirstFrameOfEachCycle() {
		Begin();
		ToLevelSelect();
		StartLevel(0);
		WorldManager world = Find<WorldManager>();
		// The blink row lies one sixteenth of the texture down, at column 0.
		var blink = new Vector2(0, 1 / 16f);
		world.StartBlinkPlayer(true);
		var top = new List<Vector2>();
		for (int frame = 0; frame < 36; frame++) {
			Run("1");
			top.Add(world.playerTop.GetTextureOffset("_MainTex"));
		}
		// Allowing 10 to 14 blink frames in 36 expects about one blink frame in every three.
		Assert.InRange(top.Count(o => o.Equals(blink)), 10, 14);
		Assert.All(top.Where(o => !o.Equals(blink)), o => Assert.Equal(0, o.x + o.y));

		world.StartBlinkPlayer(false);
		var side = new List<Vector2>();
		for (int frame = 0; frame < 36; frame++) {
			Run("1");
			side.Add(world.playerSide.GetTextureOffset("_MainTex"));
			// Once the side view blinks, the top sprite must never show the blink row.
			Assert.NotEqual(blink, world.playerTop.GetTextureOffset("_MainTex"));
		}
		Assert.Contains(blink, side);

		world.StopBlinkPlayer();
		// Stopping leaves the top sprite at the next column of row 0, not on the blink row.
		Assert.Equal(new Vector2(1 / 16f, 0), world.playerTop.GetTextureOffset("_MainTex"));
	}
}
