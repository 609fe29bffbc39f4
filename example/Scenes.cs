// The engine's part that Unity's scenes play: each scene builds the objects that its scripts' fields and
// look-ups need, as the scene would hold them.
using System.Linq;
using MadLevelManager;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
	/// <summary>Registers the game's scenes in build order.</summary>
	public static void Register()
	{
		// Registration order is the build order: MainMenu gets index 0, SelectLevel 1 and GamePlay
		// 2, the indexes that Application.LoadLevel(int) and loadedLevel use.
		Engine.AddScene("MainMenu", MainMenuScene);
		Engine.AddScene("SelectLevel", SelectLevelScene);
		Engine.AddScene("GamePlay", GamePlayScene);
	}

	/// <summary>The loaded scene's first script of type T on an active object, as the scripts look one up.</summary>
	public static T Find<T>() where T : class => Object.FindObjectOfType(typeof(T)) as T;

	/// <summary>
	/// Each new GameObject adds itself to Engine.objects, so these helpers must run inside a scene
	/// build, after Engine.Frame has cleared the previous scene's objects. The object is placed at
	/// (x, y, z), the origin by default.
	/// </summary>
	static GameObject Obj(string name, float x = 0, float y = 0, float z = 0)
	{
		GameObject gameObject = new GameObject(name);
		gameObject.transform.position = new Vector3(x, y, z);
		return gameObject;
	}

	/// <summary>
	/// Makes a fresh object of the given name that holds its Transform and one T, and returns the
	/// T.
	/// </summary>
	static T Add<T>(string name) where T : Component, new() => Obj(name).AddComponent<T>();

	static void MainMenuScene()
	{
		GameObject menu = Obj("MainMenu");
		menu.AddComponent<AudioSource>();
		MainMenu mainMenu = menu.AddComponent<MainMenu>();
		mainMenu.mainPanel = Obj("MainPanel");
		mainMenu.settings = Obj("SettingsPanel");
		mainMenu.ratePanel = Obj("RatePanel");
		mainMenu.exitPanel = Obj("ExitPanel");
		mainMenu.volumeBtn = Add<Button>("VolumeButton");
		// The volume button needs an Image because triggerAudio swaps its sprite between on and
		// off.
		mainMenu.volumeBtn.gameObject.AddComponent<Image>();
		// PlayClipAtPoint prints the clip's name, so "click" is the text the menu test looks for.
		mainMenu.click = new AudioClip { name = "click" };
	}

	static void SelectLevelScene()
	{
		SelectLevel selectLevel = Add<SelectLevel>("SelectLevel");
		selectLevel.bulldoze = Obj("BulldozeButton");
		selectLevel.lift_blocks = Obj("LiftBlocksButton");
		selectLevel.transport_vehicles = Obj("TransportVehiclesButton");
	}

	static void GamePlayScene()
	{
		GamePlay game = Add<GamePlay>("GamePlay");
		// Each array gets one slot per configured level of type Level and is indexed by
		// currentLevel - 1; levels of type Other get no slot.
		int count = MadLevel.activeConfiguration.levels.Count(l => l.type == MadLevel.Type.Level);
		game.levels = new GameObject[count];
		game.sandBundle = new GameObject[count];
		game.excavatorViews = new Transform[count];
		game.exPosition = new GameObject[count];
		game.dumperPosition = new GameObject[count];
		game.wasteBundle = new Transform[count];
		for (int i = 0; i < count; i++)
		{
			// Levels sit 100 units apart so their positions never match. For i = 1, Level 2, the
			// level is at x 200, its sand at (210, 2, 0), the excavator view at (205, 6, -10), the
			// excavator place at x 205, the truck place at x 195 and the waste at (220, 1, 0).
			float x = 100 * (i + 1);
			game.levels[i] = Obj("Level " + (i + 1), x);
			game.sandBundle[i] = Obj("Sand " + (i + 1), x + 10, 2);
			game.excavatorViews[i] = Obj("Excavator view " + (i + 1), x + 5, 6, -10).transform;
			game.exPosition[i] = Obj("Excavator place " + (i + 1), x + 5);
			game.dumperPosition[i] = Obj("Truck place " + (i + 1), x - 5);
			// A different y per level, 0.2 for Level 2, lets a test tell that the truck took this
			// level's rotation; the value is only compared.
			game.dumperPosition[i].transform.rotation = new Quaternion(0, 0.1f * (i + 1), 0, 1);
			game.wasteBundle[i] = Obj("Waste " + (i + 1), x + 20, 1).transform;
		}
		game.timer = Add<Text>("Timer");
		game.txtScore = Add<Text>("ScoreText");
		game.progress = Add<Image>("Progress");
		game.progressBackground = Add<Image>("ProgressBackground");
		game.cementParticles = Obj("CementParticles");
		// The block starts one unit below ground, and the excavator work raises it to y 0.
		game.cementBlock = Obj("CementBlock", 0, -1);
		game.handMud = Obj("HandMud");
		game.mudParticles = Obj("MudParticles");
		game.wasteParticles = Obj("WasteParticles");
		game.dropParticles = Obj("DropParticles");
		// Of the effect objects built here, only the drop particles start hidden.
		game.dropParticles.SetActive(false);
		game.viewExcavator = Obj("ExcavatorCameraPlace", 0, 8, -12).transform;
		game.viewCam = Add<VehicleCamera>("Camera").transform;
		// Unloading moves this mud's localPosition.z down and hides it at the win.
		game.loadedMud = Obj("LoadedMud", 0, 1).transform;
		game.truckViews = Obj("TruckView").transform;
		game.vehicleControls = Obj("ExcavatorControls");
		game.truckControls = Obj("TruckControls");
		game.rccCarCanvas = Add<Canvas>("RCCCanvas");
		game.success = Obj("SuccessPanel");
		game.fail = Obj("FailPanel");
		game.pause = Obj("PausePanel");
		game.successScore = Add<Text>("SuccessScore");
		game.failScore = Add<Text>("FailScore");
		game.ex = Obj("Excavator").transform;

		GameObject truck = Obj("Truck");
		game.truck = truck.transform;
		// The truck starts with its position frozen while it is being loaded; truckFilled clears
		// the constraints to None.
		truck.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePosition;
		truck.AddComponent<RCCCarControllerV2>();
		GameController controller = truck.AddComponent<GameController>();
		controller.reverse = true;
		// The road is every wheel's ground at the start, and a test puts it back under the wheels
		// to restart the parking order.
		Collider road = Add<Collider>("Road");
		controller.wheels = new WheelCollider[4];
		for (int i = 0; i < 4; i++)
		{
			// 0 and 1 are the front wheels, 2 and 3 the rear.
			controller.wheels[i] = truck.AddComponent<WheelCollider>();
			controller.wheels[i].ground = road;
		}
		// The stub Image starts full, so the bar is emptied here before parking fills it.
		controller.parkingBar = Add<Image>("ParkingBar");
		controller.parkingBar.fillAmount = 0;
		controller.damage = new Image[3];
		for (int i = 0; i < 3; i++)
		{
			controller.damage[i] = Add<Image>("Damage " + (i + 1));
			// Each damage icon gets an Animator, which an enemy hit enables and sets to the damage
			// state.
			controller.damage[i].gameObject.AddComponent<Animator>();
		}
		controller.parkguide = Add<Text>("ParkGuide");
		controller.parkingSprite = Obj("ParkingSprite");
		// The bay is not linked to the controller: the host finds it by its Parking tag and sets
		// it as a wheel's ground.
		Add<Collider>("Bay").gameObject.tag = "Parking";

		SlideUp lift = Add<SlideUp>("LiftPlatform");
		lift.slide = Add<Slider>("LiftSlider");
		// The lifter starts at y 2, and SlideUp keeps it between about 1.29 and 3 as the slider
		// moves it.
		lift.lifter = Obj("Lifter", 0, 2).transform;
	}
}
