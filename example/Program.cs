// The host's part, as Unity would play the game: loads the first scene and runs it on the engine
// stand-in with the player's input from standard input, one action a line:
//   left X Y | right X Y   a left or right click on the tile at grid X Y
//   click NAME             a click on the named button
//   wait N                 let N seconds pass, in fixed steps
// After each line it prints the active labels and, in a level, the board.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Program
{
	const float FixedStep = 0.02f;

	public static void Main()
	{
		Application.isPlaying = true;
		Scenes.Register();
		Application.LoadLevel("Main Menu");
		Engine.Step(FixedStep);
		Show();
		string line;
		while ((line = Console.ReadLine()) != null) {
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			Console.WriteLine("> " + line);
			if (!Play(words, line.Trim().Substring(words[0].Length).Trim())) {
				Console.WriteLine("? left X Y | right X Y | click NAME | wait SECONDS");
				continue;
			}
			Show();
		}
		// The engine saves the player's prefs when the game closes.
		PlayerPrefs.Save();
	}

	static bool Play(string[] words, string rest)
	{
		GridSystem grid = Object.FindObjectsOfType<GridSystem>().FirstOrDefault();
		int x = -1, y = -1;
		if ((words[0] == "left" || words[0] == "right") && words.Length == 3 && grid != null && int.TryParse(words[1], out x)
			&& int.TryParse(words[2], out y) && x >= 0 && x < grid.GridWidth && y >= 0 && y < grid.GridHeight) {
			Engine.Press(words[0] == "left" ? 0 : 1, grid.nodes[grid.GridWidth * y + x]);
		} else if (words[0] == "click" && GameObject.Find(rest) is GameObject button) {
			// The music button's NGUI event calls ToggleMusic; the other buttons get OnClick.
			button.SendMessage(button.GetComponent<StartStopSound>() != null ? "ToggleMusic" : "OnClick");
		} else if (words[0] == "wait" && words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds)) {
			for (int i = 1; i < (int)Math.Round(seconds / FixedStep); i++) Engine.Step(FixedStep);
		} else {
			return false;
		}
		Engine.Step(FixedStep);
		return true;
	}

	// Tiles: type (S straight, T turn, F four-way, A three-way 1, B three-way 2, . blank), facing
	// (N E S W), then @ lead train, o car, c cow, * star, L locked, b start, e end.
	static void Show()
	{
		Console.WriteLine(string.Join(" | ", Object.FindObjectsOfType<UILabel>().Select(l => "[" + l.gameObject.name + "] " + l.text)));
		Console.WriteLine("buttons: " + string.Join(", ", Object.FindObjectsOfType<MonoBehaviour>()
			.Where(b => b is LevelLoader || b is TrainWhistle || b is ExitGame || b is StartStopSound).Select(b => b.gameObject.name).Distinct()));
		GridSystem grid = Object.FindObjectsOfType<GridSystem>().FirstOrDefault();
		if (grid == null) return;
		TrainController[] trains = Object.FindObjectsOfType<TrainController>();
		Console.WriteLine("  cars behind the train: " + GameObject.FindGameObjectsWithTag("Train").Length);
		for (int y = 0; y < grid.GridHeight; y++) {
			string row = "  ";
			for (int x = 0; x < grid.GridWidth; x++) {
				GameObject node = grid.nodes[grid.GridWidth * y + x];
				NodeManager tile = node.GetComponent<NodeManager>();
				string mark = trains.Where(t => t.IsTrainOnTile(node)).Select(t => t is LeadTrainController ? "@" : "o").FirstOrDefault()
					?? (tile.AnimalOverlay ? "c" : tile.Star ? "*" : tile.Locked ? "L" : tile.StartNode ? "b" : tile.EndNode ? "e" : " ");
				row += tile.Type == GridSystem.TrackType.Blank ? ".   " : "STF.AB"[(int)tile.Type] + tile.Dir.ToString().Substring(0, 1) + mark + " ";
			}
			Console.WriteLine(row.TrimEnd());
		}
	}
}
