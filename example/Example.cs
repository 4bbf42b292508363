// The host's part of the game: builds what a Unity scene and its prefabs would hold, runs frames on the
// engine stand-in and plays from commands typed one a line.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Example
{
	public static readonly Vector2 nextStone = new Vector2(1.5f, 6f);
	public const string barTag = "bar";

	/// <summary>Builds the scene and returns the title object; the grid's cells are 1 by 1 from (0, 0).</summary>
	public static GameObject BuildScene()
	{
		MainController controller = new GameObject("Main").AddComponent<MainController>();
		controller.originPointGrid = Vector2.zero;
		controller.sizeBox = new Rect(0, 0, 1, 1);
		controller.originGeneratedBox = nextStone;
		controller.originSliderPosition = new Vector2(0, -2);
		controller.boxes = Enumerable.Range(1, 14).Select(n => Template("Stone " + n, n.ToString())).ToArray();
		controller.emptyBox = Template("Empty", "0");
		controller.sliderL = Template("Bar left", barTag);
		controller.sliderR = Template("Bar right", barTag);
		controller.sliderCell = Template("Bar cell", barTag);
		GameObject title = new GameObject("Title");
		title.AddComponent<StartGame>();
		return title;
	}

	static GameObject Template(string name, string tag)
	{
		return new GameObject(name) { tag = tag };
	}

	/// <summary>The centre of cell n: column n % 4, row n / 4, row 0 at the bottom.</summary>
	public static Vector2 Cell(int n)
	{
		return new Vector2(n % 4, n / 4);
	}

	/// <summary>The tag of what a click at the point would hit, "." where nothing.</summary>
	public static string TagAt(Vector2 point)
	{
		RaycastHit2D hit = Physics2D.Raycast(point, Vector2.zero);
		return hit ? hit.transform.gameObject.tag : ".";
	}

	public static void Run(float seconds)
	{
		for (int i = 0; i < Math.Round(seconds / Time.deltaTime); i++)
		{
			Engine.RunFrame();
		}
	}

	public static string Screen(GameObject title)
	{
		string grid = string.Concat(Enumerable.Range(0, 5).Reverse().Select(row =>
			string.Concat(Enumerable.Range(row * 4, 4).Select(n => TagAt(Cell(n)).PadLeft(3))) + "\n"));
		return grid + "next " + TagAt(nextStone) + "  score " + MainController.intScore
			+ "  level " + MainController.level + (MainController.showLevel ? " (shown)" : "")
			+ "  activations " + MainController.intActivate + "  bar " + GameObject.FindGameObjectsWithTag(barTag).Length
			+ "  play " + MainController.play + "  best " + MainController.highScore
			+ "  title x " + title.transform.position.x.ToString("0.0000", CultureInfo.InvariantCulture);
	}

	public static void Main(string[] args)
	{
		if (args.Length > 0)
		{
			UnityEngine.Random.InitState(int.Parse(args[0]));
		}
		GameObject title = BuildScene();
		Engine.RunFrame();
		Console.WriteLine(Screen(title));
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 1 && int.TryParse(words[0], out int cell) && cell >= 0 && cell < 20)
			{
				Engine.Click(Cell(cell));
				Run(0.5f);
			}
			else if (words.Length == 2 && words[0] == "wait" && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
			{
				Run(seconds);
			}
			else
			{
				Console.WriteLine("Type a cell number 0 to 19, or wait and a number of seconds.");
				continue;
			}
			Console.WriteLine(Screen(title));
		}
	}
}
