/*
 * Plays the example's scene with xUnit through the stub engine loop and checks the board, the
 * score fields and the printed log. Every test shares static state: the engine's lists and clock,
 * MainController's statics, PlayerPrefs and Console. The assembly attribute therefore runs the
 * tests one at a time, and the constructor resets that state before each one. The helpers read a
 * cell by raycasting its centre, and they click by queuing a click and then running frames.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the example's scene through the engine loop and reads what a player sees.
public class GameTests
{
	readonly GameObject title;
	/// <summary>
	/// Console output lands here, and Debug.Log in the stub writes to Console, so tests can search
	/// the game's messages.
	/// </summary>
	readonly StringWriter log = new StringWriter();

	public GameTests()
	{
		// NewScene clears the scene, scripts and clock, but not PlayerPrefs or MainController's
		// statics, so pause is reset by hand next.
		Engine.NewScene();
		MainController.pause = false;
		// A fixed seed gives the same stones in every run.
		UnityEngine.Random.InitState(1);
		Console.SetOut(log);
		title = Example.BuildScene();
		// The first frame calls Start on the scripts that BuildScene added.
		Engine.RunFrame();
	}

	static string At(int n) => Example.TagAt(Example.Cell(n));
	/// <summary>
	/// Any tag that is not a number gives -1; "0" marks an opened, empty cell.
	/// </summary>
	static int Value(int n) => int.TryParse(At(n), out int value) ? value : -1;
	/// <summary>
	/// int.Parse throws if the next-stone spot holds no numbered stone.
	/// </summary>
	static int Next => int.Parse(Example.TagAt(Example.nextStone));
	static int Bar => GameObject.FindGameObjectsWithTag(Example.barTag).Length;
	static string Board => string.Join(",", Enumerable.Range(0, 20).Select(At));

	/// <summary>
	/// The click lands on the first frame, and the default 0.5 s runs 30 frames of 1/60 s.
	/// </summary>
	static void Click(int n, float seconds = 0.5f)
	{
		Engine.Click(Example.Cell(n));
		Example.Run(seconds);
	}

	/// <summary>
	/// Finds the lowest cell in the column whose value is 0 to 9. For example, cell 0 at 12 with
	/// cell 4 at "0" gives 4. First throws when there is none.
	/// </summary>
	static int Frontier(int column) => Enumerable.Range(0, 5).Select(row => row * 4 + column).First(n => Value(n) is >= 0 and < 10);

	// Drops the next stone where a player aiming for tens would; returns the cell, the stone and the cell's value before.
	static (int cell, int stone, int before) PlayForTen()
	{
		int stone = Next;
		// An exact ten sorts first, then the smallest gap under ten, then the lowest cell for sums
		// over ten. With stone 3 and frontier values 2 and 5, the gaps are 5 and 2, so the cell
		// holding 5 wins.
		int cell = Enumerable.Range(0, 4).Select(Frontier).OrderBy(n => Value(n) + stone == 10 ? 0 : Value(n) + stone < 10 ? 10 - Value(n) - stone : 10 + n).First();
		int before = Value(cell);
		Click(cell);
		return (cell, stone, before);
	}

	[Fact]
	public void FirstClickStartsPlay()
	{
		Assert.False(MainController.play);
		Click(9, Time.deltaTime);
		Assert.True(MainController.play);
		Assert.All(Enumerable.Range(0, 4), n => Assert.InRange(Value(n), 1, 5));
		Assert.All(Enumerable.Range(4, 16), n => Assert.Equal(".", At(n)));
		Assert.InRange(Next, 1, 5);
		Assert.Equal(20, Bar);
		Assert.Equal(1, MainController.level);
		// The level banner must be shown 1.9 s on and gone 0.2 s later.
		Example.Run(1.9f);
		Assert.True(MainController.showLevel);
		Example.Run(0.2f);
		Assert.False(MainController.showLevel);
	}

	[Fact]
	public void ClickOnAStoneDropsTheNextStoneOnIt()
	{
		Click(0);
		// This takes the first bottom cell where the sum stays under ten, so nothing clears or
		// overflows.
		int stone = Next, cell = Enumerable.Range(0, 4).First(n => Value(n) + stone < 10), before = Value(cell);
		Click(cell, Time.deltaTime);
		// Waiting a third of a second lets the stone finish landing before the cell is read.
		Example.Run(1 / 3f);
		Assert.Equal(before + stone, Value(cell));
		Assert.Equal(stone, MainController.intScore);
		Assert.InRange(Next, 1, 5);
		Assert.Equal(20, Bar);
	}

	[Fact]
	public void CountdownDropsTheStoneByItself()
	{
		Click(0);
		Assert.InRange(Bar, 1, 19);
		int[] before = Enumerable.Range(0, 4).Select(Value).ToArray();
		int stone = Next;
		Example.Run(2f);
		int[] changed = Enumerable.Range(0, 4).Where(n => Value(n) != before[n]).ToArray();
		Assert.Single(changed);
		int sum = before[changed[0]] + stone;
		// A sum of exactly ten reads as "0".
		Assert.Equal(sum == 10 ? 0 : sum, Value(changed[0]));
	}

	[Fact]
	public void TenClearsTheCellAndEvery200PointsGiveAnActivation()
	{
		Click(0);
		// Two activations is the count the first pass expects at the start of play.
		int lastAward = 0, activations = 2;
		for (int i = 0; i < 200 && activations < 3; i++)
		{
			int score = MainController.intScore;
			var (cell, stone, before) = PlayForTen();
			if (before + stone == 10)
			{
				Assert.Equal("0", At(cell));
				// A ten scores the stone plus 10. For example, 6 plus 4 adds 14.
				Assert.Equal(score + stone + 10, MainController.intScore);
				// Every 200 points since the last award give one more activation.
				if (MainController.intScore - lastAward >= 200)
				{
					activations++;
					lastAward += 200;
				}
			}
			Assert.Equal(activations, MainController.intActivate);
		}
		Assert.Equal(3, activations);
	}

	[Fact]
	public void OverTenOpensTheCellAboveAndEndsPlayInTheTopRow()
	{
		Click(0);
		for (int i = 0; i < 200 && MainController.play; i++)
		{
			int cell = Frontier(0), stone = Next, before = Value(cell);
			Click(cell);
			if (before + stone > 10)
			{
				Assert.Equal(before + stone, Value(cell));
				// A sum over ten stays in the cell and opens the cell above it, except in the top
				// row (cells 16 to 19), where play ends.
				Assert.Equal(cell < 16, MainController.play);
				if (cell < 16)
				{
					Assert.Equal("0", At(cell + 4));
				}
			}
		}
		Assert.False(MainController.play);
		Click(1, Time.deltaTime);
		Assert.True(MainController.play);
		Assert.All(Enumerable.Range(4, 16), n => Assert.Equal(".", At(n)));
		Assert.Equal(20, Bar);
	}

	[Fact]
	public void ActivationMergesTheStoneAboveIntoAStoneOverTen()
	{
		Click(0);
		// Stacks onto column 0 until cell 8 opens.
		for (int i = 0; i < 200 && Value(8) != 0; i++)
		{
			Click(Frontier(0));
		}
		string board = Board;
		// Cell 0 is covered now, so the click only logs a message and the board stays the same.
		Click(0);
		Assert.Contains("недоступный камень", log.ToString());
		Assert.Equal(board, Board);
		Assert.Equal(2, MainController.intActivate);
		// For example, Value(4) 13 with Next 4: units is 3, and 3 + 4 < 10, so above is 4 and cell
		// 4 should end at 7.
		int units = Value(4) % 10, above = units + Next < 10 ? Next : 0;
		if (above > 0)
		{
			// A click on 4 while the stone flies onto 8 spends nothing.
			Click(8, Time.deltaTime);
			Click(4);
			Assert.Equal(2, MainController.intActivate);
		}
		Click(4);
		Assert.Equal(units + above, Value(4));
		Assert.Equal(".", At(8));
		Assert.Equal(1, MainController.intActivate);
	}

	[Fact]
	public void LevelGoesUpAfterMoreThan100Stones()
	{
		Click(0);
		for (int i = 0; i < 150 && MainController.level == 1; i++)
		{
			PlayForTen();
		}
		Assert.Equal(2, MainController.level);
		Assert.True(MainController.showLevel);
		// For example, a score of 1000 gives log10 3 and shorter 4, so the last line printed is
		// "106".
		int shorter = (int)Math.Floor(Math.Abs(7 - Math.Log10(MainController.intScore)));
		Assert.Equal((110 - shorter).ToString(), log.ToString().Trim().Split('\n').Last());
	}

	[Fact]
	public void HighScoreIsKeptInPlayerPrefs()
	{
		Assert.Equal(0, MainController.highScore);
		MainController.highScore = 250;
		MainController.Save();
		MainController.highScore = 0;
		MainController.Load();
		Assert.Equal(250, MainController.highScore);
	}

	[Fact]
	public void TitleSwaysBySinOf5tOver500EachFrame()
	{
		Example.Run(1f);
		// This replays 61 frames, the constructor's frame plus Run(1)'s 60. Before each step t
		// grows by 1/60 from 1.5, and sin(5t)/500 is added; the result is compared to four places.
		float t = 1.5f, x = 0;
		for (int frame = 0; frame < 61; frame++)
		{
			t += Time.deltaTime;
			x += Mathf.Sin(5 * t) / 500;
		}
		Assert.Equal(x, title.transform.position.x, 4);
	}

	[Fact]
	public void ClicksOffTheGridOrDuringAFlightChangeNothing()
	{
		Click(0);
		// One frame after this drop the stone is still flying, so the click on cell 1 only logs
		// and the cell keeps its tag.
		Click(0, Time.deltaTime);
		string board = Board;
		Click(1);
		Assert.Contains("Object not created", log.ToString());
		Assert.Equal(board.Split(',')[1], At(1));
		board = Board;
		int stone = Next, score = MainController.intScore;
		// The next-stone spot, the bar's row and the empty cell 18 are all outside the playable
		// stones.
		foreach (Vector2 point in new[] { Example.nextStone, new Vector2(1, -2), Example.Cell(18) })
		{
			Engine.Click(point);
			Example.Run(0.5f);
		}
		Assert.Equal(board, Board);
		Assert.Equal(stone, Next);
		Assert.Equal(score, MainController.intScore);
	}

	[Fact]
	public void PauseStopsCountdownAndClicksAndGameOverStopsUpdate()
	{
		Click(0, Time.deltaTime);
		MainController.pause = true;
		string board = Board;
		// While paused, 3 s with a click leave the bar full and the board unchanged.
		Click(1, 3f);
		Assert.Equal(20, Bar);
		Assert.Equal(board, Board);
		MainController.pause = false;
		MainController.gameOver = true;
		Click(1, 3f);
		Assert.Equal(20, Bar);
		Assert.Equal(board, Board);
	}
}
