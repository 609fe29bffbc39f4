// Plays one pass of the game, as a player would, and prints what the scripts put on screen:
// dotnet run --project example -- N   (N a level number, 1 when left out)
using System;
using MadLevelManager;
using UnityEngine;

public static class Program
{
	static void Main(string[] args)
	{
		// The level number becomes the MadLevel name "Level N". int.Parse throws on a non-numeric
		// argument, and a name missing from the configuration makes FindLevelByName return null,
		// so LoadLevelByName then fails on level.name.
		int level = args.Length > 0 ? int.Parse(args[0]) : 1;
		// Scenes must be registered before the first LoadLevel, which looks the name up in
		// Engine.scenes. An unknown name yields index -1, and a pending value below zero loads
		// nothing.
		Scenes.Register();
		Application.LoadLevel("MainMenu");
		// LoadLevel only marks the scene as pending, and Engine.Frame builds it at the end of a
		// frame. So 0.1 s, six frames, both builds the menu and gives its scripts their Start and
		// Update calls before it is read.
		Engine.Run(0.1f);
		MainMenu menu = Scenes.Find<MainMenu>();
		Console.WriteLine($"Scene {Application.loadedLevelName}: main panel {menu.mainPanel.activeSelf}, settings {menu.settings.activeSelf}, rate {menu.ratePanel.activeSelf}, exit {menu.exitPanel.activeSelf}; time scale {Time.timeScale}");

		Console.WriteLine("Play");
		menu.Play();
		Engine.Run(0.1f);
		Console.WriteLine("Scene " + Application.loadedLevelName);
		// BulldozeArea stores the task under the PlayerPrefs key currentTask, where GamePlay finds
		// it when its scene loads.
		Scenes.Find<SelectLevel>().BulldozeArea();
		Console.WriteLine("Task chosen: " + PlayerPrefs.GetString("currentTask"));

		// Going through MadLevel rather than Application sets currentLevelName and arguments
		// before the GamePlay scene is built.
		MadLevel.LoadLevelByName("Level " + level);
		Engine.Run(0.1f);
		GamePlay game = Scenes.Find<GamePlay>();
		GameController truck = Scenes.Find<GameController>();
		VehicleCamera camera = game.viewCam.GetComponent<VehicleCamera>();
		// currentLevel counts from 1, so level N's objects sit at index N - 1 of the scene's
		// arrays.
		Console.WriteLine($"MadLevel loaded {MadLevel.currentLevelName}: scene {Application.loadedLevelName}, level {game.currentLevel}, {game.levels[game.currentLevel - 1].name} shown; truck at {game.truck.position}, excavator at {game.ex.position}; camera on {camera.target.name}");

		Transform sand = game.sandBundle[game.currentLevel - 1].transform;
		Console.WriteLine($"Excavator scoops (pickAngleSet, pick); sand at y {sand.position.y}");
		// These are static fields of GamePlay, read during its frames; one frame at 1/60 s is
		// enough for the scoop to show the mud and lower the sand.
		GamePlay.pickAngleSet = true;
		GamePlay.pick = true;
		Engine.Run(1 / 60f);
		Console.WriteLine($"Hand mud shown {game.handMud.activeSelf}, waste shown {game.wasteParticles.activeSelf}; sand at y {sand.position.y}");

		Console.WriteLine("Truck full (truckFilled)");
		// After this flag the truck can drive: the score rises by 500, the camera turns to the
		// truck and the truck's Rigidbody constraints are cleared.
		GamePlay.truckFilled = true;
		Engine.Run(0.1f);
		Console.WriteLine($"Score {game.txtScore.text}; driving controls {game.rccCarCanvas.enabled}; camera on {camera.target.name}, distance {camera.distance}, height {camera.height}; truck constraints {truck.GetComponent<Rigidbody>().constraints}");

		Console.WriteLine("Reversing towards the bay");
		// Reverse gear stays on, and the rear wheels, 2 and 3, reach the bay before the front
		// pair; that entry order is the one that lets the parking bar fill.
		truck.GetComponent<RCCCarControllerV2>().reverseGear = true;
		Engine.Run(0.1f);
		Collider bay = Engine.objects.Find(o => o.tag == "Parking").GetComponent<Collider>();
		truck.wheels[2].ground = truck.wheels[3].ground = bay;
		Engine.Run(0.1f);
		Console.WriteLine($"Rear wheels in the bay: entered rear first {truck.back}, bar {truck.parkingBar.fillAmount}");
		truck.wheels[0].ground = truck.wheels[1].ground = bay;
		// The loop stops once the camera turns to the truck view, which happens when the bar is
		// full, about one second of game time. The 600 frames cap it at ten seconds, and frames 0,
		// 10, 20 and so on print the bar.
		for (int frames = 0; frames < 600 && camera.target != game.truckViews; frames++)
		{
			Engine.Frame(1 / 60f);
			if (frames % 10 == 0)
				Console.WriteLine($"All four wheels in the bay: bar {truck.parkingBar.fillAmount:0.00}");
		}
		Console.WriteLine($"Parked: bar {truck.parkingBar.fillAmount}; unloading controls {game.truckControls.activeSelf}, camera on {camera.target.name}, truck constraints {truck.GetComponent<Rigidbody>().constraints}");

		Console.WriteLine("Lift (isLifted)");
		Transform waste = game.wasteBundle[game.currentLevel - 1];
		GamePlay.isLifted = true;
		// Unloading runs by itself once isLifted is set, and the success panel shows between three
		// and five seconds in. The 600-frame cap ends the loop at ten seconds if it never shows.
		for (int frames = 0; frames < 600 && !game.success.activeSelf; frames++)
			Engine.Frame(1 / 60f);
		Console.WriteLine($"Waste at y {waste.position.y:0.00}, mud at {game.loadedMud.localPosition}, mud shown {game.loadedMud.gameObject.activeSelf}");
		Console.WriteLine($"Success panel {game.success.activeSelf}: score {game.successScore.text}, clock {game.timer.text}");

		Console.WriteLine("NextLevel");
		game.NextLevel();
		// NextLevel holds the load for about two seconds of game time, so 2.5 s lets the next
		// scene be built.
		Engine.Run(2.5f);
		Console.WriteLine($"Scene {Application.loadedLevelName}, MadLevel level {MadLevel.currentLevelName}");
	}
}
