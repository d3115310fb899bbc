/*
 * Checks obstacle sets: where a new screen's blocks and items land in the scene, which set indices
 * each level can draw, and how a set file's coordinates become cells in the array that
 * GetNewSetIndices returns. Draws are read back from the "New set:" lines in the log.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class SetTests : Play {
	/// <summary>
	/// The name must be the prefix followed by digits only, so "ObstacleA12" matches but
	/// "ObstacleA" does not.
	/// </summary>
	static Transform[] Named(string prefix) {
		return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => Regex.IsMatch(t.name, "^" + prefix + "[0-9]+$")).ToArray();
	}

	static int[] Drawn(string log) {
		return Regex.Matches(log, "New set: ([0-9]+)").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
	}

	[Fact]
	public void EachNewScreenPlacesASetOfTheLevelsRangeAndItemsInFreeCells() {
		Begin(levelsUnlocked: 1);
		ToLevelSelect();
		StartLevel(0);
		Assert.Contains("10 sets found.", log.ToString());
		Assert.Contains("Positioning!", log.ToString());
		float camera = Find<Game>().camerasTransform.position.x;
		// Only blocks 8 to 40 units ahead of the camera count. Top-view blocks sit in z -8 to 8
		// and side-view blocks in z 92 to 116.
		Transform[] top = Named("ObstacleA").Where(t => t.position.x > camera + 8 && t.position.x < camera + 40).ToArray();
		Transform[] side = Named("ObstacleB").Where(t => t.position.x > camera + 8 && t.position.x < camera + 40).ToArray();
		Assert.NotEmpty(top);
		Assert.NotEmpty(side);
		Assert.All(top, t => Assert.InRange(t.position.z, -8, 8));
		Assert.All(side, t => Assert.InRange(t.position.z, 92, 116));

		// Items have all-digit names whose first digit marks the view, 0 for top. All items ahead
		// must share one view and must not sit within half a unit of a block in it.
		Transform[] items = Named("0").Concat(Named("1")).Where(t => t.position.x > camera).ToArray();
		Assert.InRange(items.Length, 1, 4);
		bool inTop = items[0].name[0] == '0';
		Assert.All(items, item => Assert.Equal(inTop, item.name[0] == '0'));
		foreach (Transform item in items) {
			Assert.DoesNotContain(inTop ? top : side, block => Math.Abs(block.position.x - item.position.x) < 0.5f
				&& (inTop ? Math.Abs(block.position.z - item.position.z) < 0.5f : Math.Abs(block.position.y - item.position.y) < 0.5f));
		}

		// Scrolling on places at least two more screens, and every draw so far stays within sets 0
		// to 5.
		Run("Vertical=-1 600");
		Assert.True(Regex.Matches(log.ToString(), "Positioning!").Count >= 3);
		Assert.All(Drawn(log.ToString()), n => Assert.InRange(n, 0, 5));
	}

	[Fact]
	public void LaterLevelsDrawFromMoreSets() {
		Begin();
		Run("10");
		// Each pair gives a level and the highest set it may draw: 5 up to level 3, 7 for levels 4
		// to 7, 9 from level 8. Each level gets 300 draws so that both ends show up.
		foreach (int[] levelAndLast in new[] { new[] { 0, 5 }, new[] { 3, 5 }, new[] { 4, 7 }, new[] { 7, 7 }, new[] { 8, 9 }, new[] { 11, 9 } }) {
			log.GetStringBuilder().Clear();
			for (int i = 0; i < 300; i++) ObstacleSetCreator.GetNewSetIndices(levelAndLast[0]);
			int[] drawn = Drawn(log.ToString());
			Assert.Equal(0, drawn.Min());
			Assert.Equal(levelAndLast[1], drawn.Max());
		}
	}

	[Fact]
	public void ABlockBecomesACellAlongTheScrollAndInEitherView() {
		Begin();
		Run("10");
		// Each line "a b c" becomes a cell; for example "-3 1 3" gives (3-1)/2=1, (1+9)/2=5 and
		// (9-3)/2=3.
		int[][] cells = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "Sets", "set06.txt"))
			.Select(line => line.Split(' ').Select(int.Parse).ToArray())
			.Select(p => new[] { (-p[0] - 1) / 2, (p[1] + 9) / 2, (9 - p[2]) / 2 }).ToArray();
		bool straight = false, swapped = false;
		for (int draw = 0; draw < 500 && !(straight && swapped); draw++) {
			log.GetStringBuilder().Clear();
			int[,,] array = ObstacleSetCreator.GetNewSetIndices(8);
			if (Drawn(log.ToString()).Single() != 6) continue;
			int marked = array.Cast<int>().Sum();
			Assert.Equal(cells.Length, marked);
			// The last two indices may come in either order, and both layouts must turn up within
			// 500 draws.
			bool isStraight = cells.All(c => array[c[0], c[2], c[1]] == 1);
			Assert.True(isStraight || cells.All(c => array[c[0], c[1], c[2]] == 1));
			straight |= isStraight;
			swapped |= !isStraight;
		}
		Assert.True(straight && swapped);
	}
}
