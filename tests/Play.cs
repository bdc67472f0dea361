// Shared set-up: the example's scenes, loaded and stepped on the engine stand-in as the example does.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The stand-in's scene is one global, as the engine's is.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Play
{
	protected const float Step = 0.02f;
	protected readonly StringWriter console = new StringWriter();

	protected Play()
	{
		Console.SetOut(console);
		Application.isPlaying = true;
		Application.isWebPlayer = false;
		PlayerPrefs.DeleteAll();
		Scenes.Register();
	}

	protected void Load(string scene, bool playing = true)
	{
		Application.isPlaying = playing;
		Application.LoadLevel(scene);
		Engine.Step(Step);
	}

	protected static void Run(float seconds)
	{
		for (int i = 0; i < Math.Round(seconds / Step); i++) Engine.Step(Step);
	}

	// Steps until done, for at most 20 seconds.
	protected static void RunUntil(Func<bool> done)
	{
		for (int i = 0; i < 1000 && !done(); i++) Engine.Step(Step);
		Assert.True(done());
	}

	protected static GridSystem Grid { get { return Find<GridSystem>(); } }
	protected static LeadTrainController Lead { get { return Find<LeadTrainController>(); } }
	protected static T Find<T>() where T : Component { return Object.FindObjectsOfType<T>().FirstOrDefault(); }
	protected static NodeManager Tile(int x, int y) { return Grid.nodes[Grid.GridWidth * y + x].GetComponent<NodeManager>(); }
	protected static string Label(string name) { return GameObject.Find(name).GetComponent<UILabel>().text; }
	protected static string[] Children(Component c) { return Enumerable.Range(0, c.transform.childCount).Select(i => c.transform.GetChild(i).gameObject.name).OrderBy(n => n).ToArray(); }
	protected int Count(string report) { return console.ToString().Split('\n').Count(l => l.Trim() == report); }

	// A left (0) or right (1) click on a tile, as the host delivers it.
	protected static void Click(int button, int x, int y)
	{
		Engine.Press(button, Tile(x, y).gameObject);
		Engine.Step(Step);
	}

	// Turns the two turns of Level 1 the right way and lets the train run to the end tile.
	protected static void Win()
	{
		Click(0, 3, 1);
		Click(0, 3, 3);
		Run(8);
	}
}
