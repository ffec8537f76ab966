/*
 * Reads commands from standard input, plays each through the game's own handlers, advances the
 * frame loop and prints a status line. A scene load asked for with LoadLevel only runs at the end
 * of a frame, so every accepted command is followed by at least one Host.Step. A refused command
 * prints a reason and steps nothing.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// The start: loads "Home", then reads one command a line, plays it through the game's own code and
// prints a status line. Commands: hold KEY SECONDS, tap KEY (up, down, left, right, space, escape),
// dpad DIRECT SECONDS, stick X Y SECONDS, fire, wait SECONDS, pause, sound, switch, menu, restart,
// play, background, quit.
Host.Loader = Scenes.Load;
Application.LoadLevel("Home");
// One frame is needed for the queued load of "Home" to run.
Host.Step(0.02f);
string line;
while (!Host.Quit && (line = System.Console.ReadLine()) != null)
{
	string[] words = line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
	ManagerController manager = ManagerController.Instance;
	// The last word counts as seconds only when the line has two or more words and that word
	// parses: "wait 1.5" gives 1.5, while "tap up" and "fire" give a single 0.02 frame.
	float seconds = words.Length > 1 && float.TryParse(words.Last(), out float s) ? s : 0.02f;
	if (words.Length == 0)
	{
		continue;
	}
	if (words[0] == "play" && Host.Scene == "Home")
	{
		GameObject.Find("HomeMenu").GetComponent<HomeMenu>().ButtonPlayClick();
		// 0.06 s steps three frames, since a queued load only runs at a frame's end and the
		// "State" scene queues "GameScene" in turn.
		seconds = 0.06f;
	}
	else if (Host.Scene != "GameScene" && words[0] != "wait")
	{
		System.Console.WriteLine("not in this scene: " + line);
		continue;
	}
	else if (words[0] == "hold" || words[0] == "tap")
	{
		// A key name is tried as a KeyCode first ("space", "escape"), then with "Arrow" appended,
		// so "up" becomes UpArrow; any other name throws.
		KeyCode key = System.Enum.TryParse(words[1], true, out KeyCode named) ? named : System.Enum.Parse<KeyCode>(words[1] + "Arrow", true);
		Host.Press(key);
		Host.Step(words[0] == "tap" ? 0.02f : seconds);
		Host.Release(key);
		// The frames were already stepped here, so setting zero skips the shared step below.
		seconds = 0;
	}
	else if (words[0] == "dpad" && manager.DPad.activeSelf)
	{
		manager.Player1.DpadDown((int)System.Enum.Parse<Direct>(words[1], true));
		Host.Step(seconds);
		manager.Player1.DpadUp();
		seconds = 0;
	}
	else if (words[0] == "stick" && manager.Joytick.activeSelf)
	{
		ETCJoystick stick = manager.Joytick.GetComponent<ETCJoystick>();
		stick.axisX.axisValue = float.Parse(words[1]);
		stick.axisY.axisValue = float.Parse(words[2]);
		manager.StartMove();
		// The joystick is read once per frame: 1 second gives about 50 calls to Move, each
		// followed by one step.
		for (float t = 0; t < seconds; t += 0.02f)
		{
			manager.Player1.Move(stick);
			Host.Step(0.02f);
		}
		manager.EndMove();
		seconds = 0;
	}
	else if (words[0] == "fire")
	{
		manager.Player1.Fire();
	}
	else if (words[0] == "pause")
	{
		manager.ButtonPauseClick(null);
	}
	else if (words[0] == "sound")
	{
		manager.ButtonSoundClick(null);
	}
	else if (words[0] == "switch")
	{
		manager.ButtonJoytickClick(manager.ButtonSwitch.GetComponent<Button>());
	}
	else if (words[0] == "menu")
	{
		manager.ButtonMenuClick(null);
	}
	else if (words[0] == "restart")
	{
		manager.Reset();
	}
	else if (words[0] == "background")
	{
		Host.Send(manager.gameObject, "OnApplicationPause", true);
	}
	else if (words[0] == "quit")
	{
		manager.Quit();
	}
	else if (words[0] != "wait")
	{
		System.Console.WriteLine("unknown or not now: " + line);
		continue;
	}
	if (seconds > 0)
	{
		Host.Step(seconds);
	}
	// Read again, because the command may have reloaded the scene and replaced the manager.
	manager = ManagerController.Instance;
	if (Host.Scene != "GameScene" || manager == null)
	{
		System.Console.WriteLine("scene " + Host.Scene);
		continue;
	}
	Vector2 pos = manager.Player1.transform.position;
	System.Console.WriteLine("scene " + Host.Scene + " | GameState " + manager.GameState + " | stage " + manager.StateView.text
		+ " | lives " + manager.Player1.Life + " | level " + manager.Player1.Level
		+ " | tank " + pos.x.ToString("0.00") + "," + pos.y.ToString("0.00") + " " + manager.Player1.Direct
		+ " | enemies " + EnemyManager.Instance.Enemys.Count + " alive, " + EnemyManager.Instance.Tanks.Count + " to come"
		+ " | bricks " + manager.Blocks.Cast<Block>().Count(b => b != null && b.tag == "Brick" && b.gameObject.activeSelf)
		+ (manager.GameBoard.gameObject.activeSelf ? " | board " + manager.GameBoard.Board.text.Replace("\n", "; ") : "")
		+ (Time.timeScale == 0 ? " | paused" : ""));
}
