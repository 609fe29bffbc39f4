// One test a job of ../shared/JOBS.md, each through the scenes that example/ builds, as a player runs it.
using System;
using System.IO;
using System.Reflection;
using MadLevelManager;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The tests share static state: PlayerPrefs, the GamePlay and SlideUp static flags,
/// Time.timeScale, Input.held and MadLevel's configuration. That is why the assembly runs them one
/// at a time, and why each test loads a fresh scene and sets the values it checks.
/// </summary>
public class GameTests
{
	const float Step = 1 / 60f;

	/// <summary>
	/// The static constructor registers the three scenes once for the class, before any test loads
	/// one.
	/// </summary>
	static GameTests() => Scenes.Register();

	/// <summary>
	/// Redirects Console.Out while action runs and returns what it printed, which catches Debug.Log
	/// and the printing ad, analytics, URL and sound stubs. The finally puts the real writer back
	/// even when action throws.
	/// </summary>
	static string Output(Action action)
	{
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try { action(); }
		finally { Console.SetOut(console); }
		return output.ToString();
	}

	/// <summary>
	/// Held keys are cleared so an Escape left by another test cannot fire on load. Two frames are
	/// needed, because the first only builds the scene at its end and the second gives its scripts
	/// Start and Update.
	/// </summary>
	static void Load(string scene)
	{
		Input.held.Clear();
		Application.LoadLevel(scene);
		Engine.Run(2 * Step);
	}

	/// <summary>
	/// Same as Load, but through MadLevel, which sets the current level name and arguments; it then
	/// returns the new scene's GamePlay.
	/// </summary>
	static GamePlay Level(int number)
	{
		Input.held.Clear();
		MadLevel.LoadLevelByName("Level " + number);
		Engine.Run(2 * Step);
		return Scenes.Find<GamePlay>();
	}

	static Collider Bay() => Engine.objects.Find(o => o.tag == "Parking").GetComponent<Collider>();

	[Fact]
	public void MainMenuOpensAndPlayLeadsOn()
	{
		// The time scale is set to 0 first, so the later check that it is 1 proves that opening
		// the menu resets it.
		Time.timeScale = 0;
		string started = Output(() => Load("MainMenu"));
		MainMenu menu = Scenes.Find<MainMenu>();
		Assert.True(menu.mainPanel.activeSelf);
		Assert.False(menu.settings.activeSelf || menu.ratePanel.activeSelf || menu.exitPanel.activeSelf);
		Assert.Equal(1, Time.timeScale);
		Assert.Contains("ConsoliAds initialize", started);

		// One frame is enough: Play sets SelectLevel pending, and the load is built at the end of
		// that frame.
		Assert.Contains("PlayClipAtPoint click", Output(() => { menu.Play(); Engine.Run(Step); }));
		Assert.Equal("SelectLevel", Application.loadedLevelName);
	}

	[Fact]
	public void RateAndExitPrompts()
	{
		Load("MainMenu");
		MainMenu menu = Scenes.Find<MainMenu>();
		// Exit opens the rate panel first. Now and CloseRatePanel return to the main panel, Later
		// moves on to the exit panel, No goes back to the main panel and Yes quits.
		menu.Exit();
		Assert.True(menu.ratePanel.activeSelf && !menu.mainPanel.activeSelf);
		Assert.Contains("OpenURL https://play.google.com/store/apps/details", Output(menu.Now));
		Assert.True(menu.mainPanel.activeSelf && !menu.ratePanel.activeSelf);
		menu.CloseRatePanel();
		Assert.True(menu.mainPanel.activeSelf);
		menu.RateUs();
		menu.Later();
		Assert.True(menu.exitPanel.activeSelf && !menu.ratePanel.activeSelf && !menu.mainPanel.activeSelf);
		menu.No();
		Assert.True(menu.mainPanel.activeSelf && !menu.exitPanel.activeSelf);
		Assert.Contains("OpenURL https://play.google.com/store/apps/developer", Output(menu.moregames));
		menu.Yes();
		Assert.True(Application.hasQuit);

		// Held for one frame, Escape counts as pressed because it was not held the frame before,
		// and on the menu it brings up the rate panel. Clearing it afterwards keeps later frames
		// and tests from seeing it.
		Input.held.Add(KeyCode.Escape);
		Engine.Run(Step);
		Assert.True(menu.ratePanel.activeSelf && !menu.mainPanel.activeSelf);
		Input.held.Clear();
	}

	[Fact]
	public void SettingsAndSteeringChoice()
	{
		Load("MainMenu");
		MainMenu menu = Scenes.Find<MainMenu>();
		menu.Settings();
		Assert.True(menu.settings.activeSelf && !menu.mainPanel.activeSelf);
		menu.CloseSettingPanel();
		Assert.True(menu.mainPanel.activeSelf && !menu.settings.activeSelf);
		menu.Settings();
		menu.optTouch();
		Assert.Equal("Touch", PlayerPrefs.GetString("optSteering"));
		Assert.True(menu.mainPanel.activeSelf && !menu.settings.activeSelf);
		menu.Settings();
		menu.optSteer();
		Assert.Equal("Steer", PlayerPrefs.GetString("optSteering"));
		Assert.True(menu.mainPanel.activeSelf && !menu.settings.activeSelf);
	}

	[Fact]
	public void SoundOnAndOff()
	{
		Load("MainMenu");
		MainMenu menu = Scenes.Find<MainMenu>();
		// Volume is set to 1 first so the first toggle turns it off; each sprite's name is the
		// Resources path the menu loaded it from.
		AudioListener.volume = 1;
		menu.triggerAudio();
		Assert.Equal(0, AudioListener.volume);
		Assert.Equal("off", menu.volumeBtn.GetComponent<Image>().sprite.name);
		menu.triggerAudio();
		Assert.Equal(1, AudioListener.volume);
		Assert.Equal("on", menu.volumeBtn.GetComponent<Image>().sprite.name);
	}

	[Fact]
	public void TaskChoice()
	{
		Load("SelectLevel");
		SelectLevel select = Scenes.Find<SelectLevel>();
		select.BulldozeArea();
		Assert.Equal(GetConstant.BULLDOZE_AREA, PlayerPrefs.GetString("currentTask"));
		select.LiftBlocks();
		Assert.Equal(GetConstant.LIFT_BLOCKS, PlayerPrefs.GetString("currentTask"));
		select.TransportVehicles();
		Assert.Equal(GetConstant.TRANSPORT_VEHICLE, PlayerPrefs.GetString("currentTask"));

		GamePlay game = Level(1);
		// currentTask is private, so it is read by reflection; the last task chosen on SelectLevel
		// carries into GamePlay through PlayerPrefs.
		Assert.Equal(GetConstant.TRANSPORT_VEHICLE, typeof(GamePlay).GetField("currentTask", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(game));
	}

	[Fact]
	public void LevelStarts()
	{
		// The flags are set before loading to show that starting a level clears them.
		GamePlay.isLifted = GamePlay.pickAngleSet = GamePlay.particlesReady = GamePlay.levelFailedTriq = true;
		GamePlay game = Level(2);
		Assert.Equal(2, game.currentLevel);
		Assert.True(game.levels[1].activeSelf && !game.levels[0].activeSelf);
		Assert.Equal(game.dumperPosition[1].transform.position, game.truck.position);
		Assert.Equal(game.dumperPosition[1].transform.rotation, game.truck.rotation);
		Assert.Equal(game.exPosition[1].transform.position, game.ex.position);
		Assert.Same(game.excavatorViews[1], game.viewCam.GetComponent<VehicleCamera>().target);
		Assert.False(game.success.activeSelf || game.fail.activeSelf || game.pause.activeSelf || game.rccCarCanvas.enabled);
		Assert.False(GamePlay.isLifted || GamePlay.pickAngleSet || GamePlay.particlesReady);
	}

	[Fact]
	public void ClockAndScore()
	{
		GamePlay game = Level(1);
		PlayerPrefs.SetInt("Score", 1234);
		// 5.1 s is 306 frames, and the clock shows whole seconds, 00:05.
		Engine.Run(5.1f);
		Assert.Equal("00:05", game.timer.text);
		Assert.Equal("1234", game.txtScore.text);
		// 3725 s is 1 h, 2 min and 5 s, so hours appear as a third field.
		Assert.Equal("01:02:05", game.convertToHHMMSS(3725));
	}

	[Fact]
	public void ExcavatorWork()
	{
		GamePlay game = Level(1);
		Transform sand = game.sandBundle[0].transform;
		float height = sand.position.y;
		// One frame of scooping shows the mud and lowers the sand, and clearing pickAngleSet hides
		// both again.
		GamePlay.pickAngleSet = GamePlay.pick = true;
		Engine.Run(Step);
		Assert.True(game.handMud.activeSelf && game.wasteParticles.activeSelf);
		Assert.True(sand.position.y < height);
		GamePlay.pickAngleSet = false;
		Engine.Run(Step);
		Assert.False(game.handMud.activeSelf || game.wasteParticles.activeSelf);

		GamePlay.particlesReady = true;
		Engine.Run(Step);
		Assert.True(game.cementParticles.activeSelf);
		// Six seconds is enough for the block to rise from y -1 to 0, after which the particles
		// stop and particlesReady is cleared.
		Engine.Run(6);
		Assert.InRange(game.cementBlock.transform.position.y, 0, 0.01f);
		Assert.False(game.cementParticles.activeSelf || GamePlay.particlesReady);
	}

	[Fact]
	public void TruckFilled()
	{
		GamePlay game = Level(1);
		// PlayerPrefs outlive earlier tests, so the score is read first and the check is relative:
		// filling the truck adds 500.
		int score = PlayerPrefs.GetInt("Score");
		GamePlay.truckFilled = true;
		Engine.Run(0.5f);
		Assert.Equal(score + 500, PlayerPrefs.GetInt("Score"));
		Assert.True(game.rccCarCanvas.enabled && !game.vehicleControls.activeSelf);
		VehicleCamera camera = game.viewCam.GetComponent<VehicleCamera>();
		Assert.Same(game.truck, camera.target);
		Assert.Equal(12, camera.distance);
		Assert.Equal(7, camera.height);
		Assert.Equal(RigidbodyConstraints.None, game.truck.GetComponent<Rigidbody>().constraints);
	}

	[Fact]
	public void ReverseParking()
	{
		GamePlay game = Level(1);
		GameController truck = Scenes.Find<GameController>();
		// The road is kept so it can be put back under every wheel later.
		Collider road = truck.wheels[0].ground, bay = Bay();
		truck.GetComponent<RCCCarControllerV2>().reverseGear = true;

		// Front first: the guide shows, hides after 3 s, and the bar never fills.
		truck.wheels[0].ground = truck.wheels[1].ground = bay;
		Engine.Run(Step);
		Assert.True(truck.parkguide.enabled);
		Assert.Equal("Reverse Parking ", truck.parkguide.text);
		truck.wheels[2].ground = truck.wheels[3].ground = bay;
		// 3.1 s passes the three seconds the guide stays up, and the bar stays at 0 even with all
		// four wheels in.
		Engine.Run(3.1f);
		Assert.False(truck.parkguide.enabled);
		Assert.Equal(0, truck.parkingBar.fillAmount);

		// Rear first, then all four.
		foreach (WheelCollider wheel in truck.wheels)
			wheel.ground = road;
		Engine.Run(Step);
		truck.wheels[2].ground = truck.wheels[3].ground = bay;
		Engine.Run(Step);
		truck.wheels[0].ground = truck.wheels[1].ground = bay;
		// The bar fills at about one per second: 0.5 s in it is between 0.5 and 0.7, and after
		// another 0.5 s it is clamped at 1. A full bar hands over to the unloading controls and
		// the truck view.
		Engine.Run(0.5f);
		Assert.InRange(truck.parkingBar.fillAmount, 0.5f, 0.7f);
		Engine.Run(0.5f);
		Assert.Equal(1, truck.parkingBar.fillAmount);
		Assert.True(truck.parkingBar.enabled && game.truckControls.activeSelf && !game.rccCarCanvas.enabled);
		Assert.Same(game.truckViews, game.viewCam.GetComponent<VehicleCamera>().target);
	}

	[Fact]
	public void UnloadingAndWin()
	{
		GamePlay game = Level(1);
		// The score set here is what the success panel must show.
		PlayerPrefs.SetInt("Score", 700);
		Transform waste = game.wasteBundle[0];
		float height = waste.position.y, mud = game.loadedMud.localPosition.z;
		GamePlay.isLifted = true;
		// After 3 s the waste has risen and the mud has moved back, but the win has not come yet;
		// by 5 s it has.
		Engine.Run(3);
		Assert.True(waste.position.y > height && game.loadedMud.localPosition.z < mud);
		Assert.False(game.success.activeSelf);
		Engine.Run(2);
		Assert.True(game.success.activeSelf && !game.loadedMud.gameObject.activeSelf);
		Assert.Equal("700", game.successScore.text);
		// Once the level is won, the clock stops.
		string clock = game.timer.text;
		Engine.Run(2);
		Assert.Equal(clock, game.timer.text);
	}

	[Fact]
	public void CrashesAndLose()
	{
		GamePlay game = Level(1);
		GameController truck = Scenes.Find<GameController>();
		PlayerPrefs.SetInt("Score", 300);
		// Only hits from Enemy-tagged objects count; the wall keeps the default tag Untagged and
		// changes nothing.
		Collision enemy = new Collision { gameObject = new GameObject("Car") { tag = "Enemy" } };
		truck.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = new GameObject("Wall") });
		Assert.DoesNotContain(truck.damage, icon => icon.GetComponent<Animator>().enabled);

		// Hits use the icons from the last one down, and each icon is hidden some time later. The
		// first hit, at 0 s, has hidden damage[2] by 2.1 s; the second, at 1 s, still shows
		// damage[1] at 2.1 s but has hidden it by 3.1 s.
		truck.gameObject.SendMessage("OnCollisionEnter", enemy);
		Assert.True(truck.damage[2].GetComponent<Animator>().enabled);
		Assert.Equal("damage", truck.damage[2].GetComponent<Animator>().state);
		Engine.Run(1);
		truck.gameObject.SendMessage("OnCollisionEnter", enemy);
		Assert.True(truck.damage[1].GetComponent<Animator>().enabled);
		Engine.Run(1.1f);
		Assert.False(truck.damage[2].enabled);
		Assert.True(truck.damage[1].enabled);
		Engine.Run(1);
		Assert.False(truck.damage[1].enabled);
		Assert.True(truck.damage[0].enabled);

		// The third hit loses the level: between 1.9 and 2.1 s later the fail panel shows the
		// score and time stops. The hit after that must not throw.
		truck.gameObject.SendMessage("OnCollisionEnter", enemy);
		Engine.Run(1.9f);
		Assert.False(game.fail.activeSelf);
		Engine.Run(0.2f);
		Assert.True(game.fail.activeSelf && !truck.damage[0].enabled);
		Assert.Equal("300", game.failScore.text);
		Assert.Equal(0, Time.timeScale);
		truck.gameObject.SendMessage("OnCollisionEnter", enemy);
	}

	[Fact]
	public void PauseAndResume()
	{
		GamePlay game = Level(1);
		Engine.Run(1);
		// Pause shows its panel; the clock is read after one frame, and two more seconds leave it
		// unchanged until Resume.
		game.Pause();
		Assert.True(game.pause.activeSelf);
		Engine.Run(Step);
		string clock = game.timer.text;
		Engine.Run(2);
		Assert.Equal(clock, game.timer.text);
		game.Resume();
		Assert.False(game.pause.activeSelf);
		Engine.Run(2);
		Assert.NotEqual(clock, game.timer.text);

		// During play, Escape opens the pause panel and sets the time scale to 0.
		Input.held.Add(KeyCode.Escape);
		Engine.Run(Step);
		Assert.True(game.pause.activeSelf);
		Assert.Equal(0, Time.timeScale);
		Input.held.Clear();
	}

	[Fact]
	public void HomeAndRestart()
	{
		GamePlay game = Level(2);
		// isLifted is set so the restart can be seen to clear it; Restart reloads the same level
		// as a new GamePlay.
		GamePlay.isLifted = true;
		game.Restart();
		Engine.Run(2 * Step);
		GamePlay again = Scenes.Find<GamePlay>();
		Assert.NotSame(game, again);
		Assert.Equal(2, again.currentLevel);
		Assert.False(GamePlay.isLifted);
		again.Home();
		Engine.Run(Step);
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void NextLevel()
	{
		GamePlay game = Level(1);
		// NextLevel at once marks Level 1 completed, asks for interstitial 1 and logs the
		// analytics event. It holds the load for about two seconds, so the scene is unchanged at
		// 1.9 s and Level 2 is loaded by 2.1 s.
		string said = Output(() => { game.NextLevel(); Engine.Run(1.9f); });
		Assert.Equal(1, PlayerPrefs.GetInt("Level 1_completed"));
		Assert.Contains("interstitial 1", said);
		Assert.Contains("level up", said);
		Assert.Same(game, Scenes.Find<GamePlay>());
		Engine.Run(0.2f);
		Assert.Equal("Level 2", MadLevel.currentLevelName);
		Assert.Equal(2, Scenes.Find<GamePlay>().currentLevel);

		// After the last level: MainMenu.
		Scenes.Find<GamePlay>().NextLevel();
		Engine.Run(2.1f);
		Assert.Equal("MainMenu", Application.loadedLevelName);

		// With no MainMenu: the lowest-ordered Other level of the current group.
		MadLevel.activeConfiguration = new MadLevelConfiguration
		{
			groups = { new MadLevelConfiguration.Group { id = 0, name = "Default" }, new MadLevelConfiguration.Group { id = 1, name = "Other" } },
			levels =
			{
				new MadLevelConfiguration.Level { name = "Credits", sceneName = "MainMenu", type = MadLevel.Type.Other, order = 5 },
				new MadLevelConfiguration.Level { name = "Tasks", sceneName = "SelectLevel", type = MadLevel.Type.Other, order = 2 },
				new MadLevelConfiguration.Level { name = "Intro", sceneName = "MainMenu", type = MadLevel.Type.Other, groupId = 1 },
				new MadLevelConfiguration.Level { name = "Level 1", sceneName = "GamePlay", arguments = "1", type = MadLevel.Type.Level, order = 3 },
			},
		};
		try
		{
			Level(1).LoadLevelSelectScreen();
			Engine.Run(Step);
			Assert.Equal("Tasks", MadLevel.currentLevelName);
			Assert.Equal("SelectLevel", Application.loadedLevelName);
		}
		finally
		{
			// Set back to null in the finally so the next use reads MadLevelConfiguration.json
			// again, even when an assertion fails.
			MadLevel.activeConfiguration = null;
		}
	}

	[Fact]
	public void LiftPlatform()
	{
		Level(1);
		SlideUp lift = Scenes.Find<SlideUp>();
		Transform lifter = lift.lifter;
		// The slider rests at 0.5, which holds the lifter still. Above that the lifter rises about
		// 0.6 units per second (0.3 in 0.5 s) up to y 3, and below it the lifter sinks, stopping
		// near 1.29.
		Assert.Equal(0.5f, lift.slide.value);
		float height = lifter.position.y;
		lift.slide.value = 1;
		Engine.Run(0.5f);
		Assert.InRange(lifter.position.y, height + 0.29f, height + 0.31f);
		Engine.Run(5);
		Assert.InRange(lifter.position.y, 3, 3.011f);
		lift.slide.value = 0.5f;
		Engine.Run(1);
		Assert.InRange(lifter.position.y, 3, 3.011f);
		lift.slide.value = 0;
		Engine.Run(5);
		Assert.InRange(lifter.position.y, 1.289f, 1.3f);

		lift.slide.value = 0.8f;
		// released snaps the slider back to 0.5 within one frame and then clears itself.
		SlideUp.released = true;
		Engine.Run(Step);
		Assert.Equal(0.5f, lift.slide.value);
		Assert.False(SlideUp.released);
	}
}
