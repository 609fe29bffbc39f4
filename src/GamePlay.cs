/*
 * Runs one level of the construction scene. Start reads the level number from MadLevel.arguments,
 * enables only that level's object, places the excavator and truck at that level's spawn
 * transforms and resets the shared static flags. Update then polls those public static flags each
 * frame and reacts: it raises the cement block, lowers the sand bundle, passes camera and controls
 * from the excavator to the truck, starts the drop coroutine and shows the success or fail panel.
 * The score lives in PlayerPrefs under "Score". Every per-level array is indexed by
 * currentLevel-1, so each must hold at least currentLevel entries.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MadLevelManager;
using UnityEngine.UI;
using System.Linq;

public class GamePlay : MonoBehaviour {
	public bool AdsTrig = false;
	public int currentLevel;
	public GameObject terrain;
	public Text timer;
	public Image progress;
	public Image progressBackground;
	private string currentTask;
	public GameObject cementParticles;
	public GameObject cementBlock;

	public static bool particlesReady=false;
	private bool blockFilled;
	public static bool levelCompleteTriq;
	public static bool levelFailedTriq;
	public static bool insideTruck;
	public GameObject handMud;
	public GameObject mudParticles;
	public GameObject wasteParticles;
	public Transform viewExcavator;
	public Transform viewCam;
	public static bool truckFilled;
	public int score;
	public Text txtScore;
	public GameObject trolly;
	public GameObject dropParticles;
	public Transform[] wasteBundle;
	public Transform loadedMud;
	public static bool isLifted;
	public static bool isParked;
	public GameObject[] levels;
	public GameObject[] sandBundle;
	public Transform truck;
	public Transform[] excavatorViews;
	public Transform truckViews;

	public GameObject vehicleControls;
	public GameObject truckControls;
	public Canvas rccCarCanvas;

	public GameObject success;
	public GameObject fail;
	public GameObject pause;
	public Toggle inTime;
	public Text failScore;
	public Text successScore;

	public bool TimeStop;
	public Transform ex;
	public GameObject[] exPosition;
	public GameObject[] dumperPosition;
	public bool completed;
	private GameController controller;
	private enum Controls
	{
		Excavator,
		Dumper_Truck,
		Crane,
		Concrete_Mixer,
		Fork_Lifter,
		Bulldozer
		
	}
	public static bool pickAngleSet;
	public static bool dropAngleSet;
	private bool handFull;
	public static bool pick;
	public static bool readyToPickSand;
	public static bool loadHandMud;
	private float position;
	// Use this for initialization
	void Start () 
	{
		controller = FindObjectOfType(typeof(GameController)) as GameController;

		progressBackground.gameObject.SetActive(true);
		// timeScale is global and survives scene loads; the fail and pause paths set it to 0, so
		// it is restored here before play starts.
		Time.timeScale = 1;
		rccCarCanvas = rccCarCanvas.GetComponent<Canvas>();
		rccCarCanvas.enabled = false;
		success.SetActive(false);
		fail.SetActive(false);
		pause.SetActive(false);
		// All level roots are switched off first, so that only the one chosen below is visible.
		for (int i = 0; i < levels.Length; i++)
		{
			levels[i].SetActive(false);
		}
		// int.Parse throws unless the arguments hold an integer. With "3", index 2 is used in
		// levels, excavatorViews, dumperPosition, exPosition, sandBundle and wasteBundle; "0"
		// gives index -1 and throws.
		currentLevel = int.Parse(MadLevel.arguments);
		levels[currentLevel-1].SetActive(true);
		vehicleControls.SetActive(true);
		viewCam.GetComponent<VehicleCamera>().target = excavatorViews[currentLevel-1].transform;
		ex.gameObject.SetActive(true);
		truck.gameObject.SetActive(true);
		truck.transform.position = dumperPosition[currentLevel-1].transform.position;
		truck.transform.rotation = dumperPosition[currentLevel-1].transform.rotation;
		ex.position = exPosition[currentLevel-1].transform.position;
		ex.rotation = exPosition[currentLevel-1].transform.rotation;
		handMud.gameObject.SetActive(false);
		wasteParticles.SetActive(false);
		mudParticles.SetActive(false);
		// Static fields keep their values when the scene reloads (Restart, NextLevel), so every
		// flag is cleared here before Update reads it.
		isParked = false;
		isLifted = false;
		dropAngleSet = false;
		pickAngleSet = false;
		readyToPickSand = false;
		levelCompleteTriq = false;
		levelFailedTriq = false;
		position = cementBlock.transform.position.y;
		particlesReady = false;
		cementParticles.SetActive(false);
		currentTask = PlayerPrefs.GetString("currentTask");
		viewCam.position = viewExcavator.position;
		viewCam.rotation = viewExcavator.rotation;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(success.activeSelf && !AdsTrig)
		{
			AdsTrig = true;
		}
		if(fail.activeSelf && !AdsTrig)
		{
			AdsTrig = true;
		}
		// The score is read again every frame, so writes made elsewhere show up at once.
		score = PlayerPrefs.GetInt("Score");
		txtScore.text = score.ToString();
		if(!TimeStop)
		{
			// The call both formats interval and adds deltaTime to it, so setting TimeStop freezes
			// the count as well as the display.
			timer.text =convertToHHMMSS(interval);
		}

		// The block rises 0.2 units per second until its y reaches 0; starting at y = -1, that
		// takes about 5 seconds of game time. blockFilled then stays true, so the rise never
		// starts again.
		if(particlesReady && !blockFilled)
		{
			cementParticles.SetActive(true);
			cementBlock.transform.position = new Vector3(cementBlock.transform.position.x,cementBlock.transform.position.y + (0.2f * Time.deltaTime), cementBlock.transform.position.z);
			if(cementBlock.transform.position.y >= 0)
			{
				particlesReady = false;
				blockFilled = true;
			}
		}
		if(blockFilled || ! particlesReady)
		{
			cementParticles.SetActive(false);
		}
		// pick is cleared in the same frame, so each pick lowers the bundle only once, by 1.5 ×
		// deltaTime (about 0.025 units at 60 fps).
		if(pick && pickAngleSet)
		{
			handMud.SetActive(true);
			wasteParticles.SetActive(true);
			sandBundle[currentLevel-1].transform.position = new Vector3(sandBundle[currentLevel-1].transform.position.x,sandBundle[currentLevel-1].transform.position.y - 1.5f*Time.deltaTime, sandBundle[currentLevel-1].transform.position.z);
			pick = false;
			handFull = true;
		}
		// While the pick angle is not set, the hand mud and both particle effects stay hidden.
		if(!pickAngleSet)
		{
			handMud.SetActive(false);
			wasteParticles.SetActive(false);
			mudParticles.gameObject.SetActive(false);
		}

		// truckFilled is handled once. It adds 500 to the stored score (1000 becomes 1500), turns
		// on the car canvas, points the camera at the truck from distance 12 and height 7, and
		// unlocks the truck's Rigidbody so it can be driven.
		if(truckFilled)
		{
			progressBackground.gameObject.SetActive(false);
			vehicleControls.SetActive(false);
			truckControls.SetActive(false);
			truckFilled = false;
			score = PlayerPrefs.GetInt("Score");
			score += 500;
			PlayerPrefs.SetInt("Score",score);
			rccCarCanvas.enabled = true;
			viewCam.GetComponent<VehicleCamera>().target = truck.transform;
			truck.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
			viewCam.GetComponent<VehicleCamera>().distance = 12;
			viewCam.GetComponent<VehicleCamera>().height = 7;
		}
		// Parking freezes the truck's position and its X and Z rotation, leaving Y rotation free,
		// and hands the camera to the truck view.
		if(isParked)
		{
			controller.parkingSprite.gameObject.SetActive(false);
			isParked = false;
			rccCarCanvas.enabled = false;
			truckControls.SetActive(true);
			progressBackground.gameObject.SetActive(false);
			truck.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
			viewCam.GetComponent<VehicleCamera>().target = truckViews.transform;
		}
		// isLifted is not cleared here, so each frame it stays true starts another DropSandBundle
		// coroutine.
		if(isLifted)
		{
			StartCoroutine(DropSandBundle());
		}

		// Unlike the fail branch, success leaves timeScale at its current value and only stops the
		// timer.
		if(levelCompleteTriq)
		{
			TimeStop = true;
			successScore.text=PlayerPrefs.GetInt("Score").ToString();
			levelCompleteTriq = false;
			success.SetActive(true);
		}
		if(levelFailedTriq)
		{
			failScore.text= PlayerPrefs.GetInt("Score").ToString();
			levelFailedTriq = false;
			fail.SetActive(true);
			Time.timeScale = 0;
		}
		// GetKey is true on every frame the key is held, not only on the first.
		if(Input.GetKey(KeyCode.Escape))
		{
			pause.SetActive(true);
			Time.timeScale = 0;
		}
	}

	IEnumerator StopSandBundle()
	{
		yield return new WaitForSeconds(1.0f);
		readyToPickSand = false;
	}

	/// <summary>
	/// Each instance waits 2 s of scaled time and moves the waste bundle up once, by 1.2 ×
	/// deltaTime, while it is at or below y 16.5. It then slides the loaded mud back along local z
	/// once. After 2.5 s more it hides the mud and raises levelCompleteTriq, which Update turns
	/// into the success panel on the next frame. While timeScale is 0, the waits do not advance.
	/// </summary>
	IEnumerator DropSandBundle()
	{
		yield return new WaitForSeconds(2.0f);
		dropParticles.SetActive(true);
		if(wasteBundle[currentLevel-1].transform.position.y <= 16.5f)
		{
			wasteBundle[currentLevel-1].transform.position = new Vector3(wasteBundle[currentLevel-1].transform.position.x, wasteBundle[currentLevel-1].transform.position.y+(1.2f*Time.deltaTime), wasteBundle[currentLevel-1].transform.position.z);
		}
		if(loadedMud.position.y >= -0.23f)
		{
			loadedMud.localPosition = new Vector3(loadedMud.localPosition.x,loadedMud.localPosition.y, loadedMud.localPosition.z-(1.2f*Time.deltaTime));
		}
		yield return new WaitForSeconds(2.5f);
		loadedMud.gameObject.SetActive(false);
		levelCompleteTriq = true;
	}

	public void Home()
	{
		Application.LoadLevel("MainMenu");
	}
	public void Restart()
	{
		// The interstitial is requested before the scene reload.
		ConsoliAds.Instance.ShowInterstitial(2);
		Application.LoadLevel(Application.loadedLevel);
	}
	/// <summary>
	/// The ad and analytics calls run right away. The scene change waits in WaitForAnimation for 2
	/// seconds of scaled time, which is why timeScale is set back to 1 first.
	/// </summary>
	public void NextLevel()
	{
		Time.timeScale=1;
		print("Next level");
		MarkLevelCompleted();
		StartCoroutine(WaitForAnimation());

		ConsoliAds.Instance.ShowInterstitial(1);

		firebase.f_base.AnalyticsLevelUp();

	}
	public void Now()
	{
	}
	public void Pause()
	{
		Time.timeScale = 0;
		pause.SetActive(true);
	}
	public void Resume()
	{
		Time.timeScale = 1;
		pause.SetActive(false);
	}
	float interval;
	/// <summary>
	/// The seconds argument is the value before this call's increment. For example, 3725 gives h=1,
	/// m=2, s=5 and returns "01:02:05"; 125 returns "02:05" with no hour field. Fractions are cut
	/// off by the uint cast.
	/// </summary>
	public string convertToHHMMSS(float seconds)
	{

		interval += Time.deltaTime;
		float s = seconds % 60;
		float m = Mathf.Floor((seconds % 3600) / 60);
		float h = Mathf.Floor(seconds / 3600);
		string hDisplay =  h == 0 ? string.Empty :doubleDigitFormat((uint) h) + ":";
		string mDisplay = m > 0 ? doubleDigitFormat((uint) m) : "00";
		string sDisplay = s > 0? ":"+ doubleDigitFormat((uint) s) : ":00";
		
		return hDisplay + mDisplay + sDisplay;
	}
	/// <summary>
	/// Values from 0 to 9 get a leading zero; values above 99 are returned unpadded.
	/// </summary>
	string doubleDigitFormat (uint value){
		if (value > 9) {	// is double digit?
			return value.ToString();
		} else {
			return "0" + value.ToString();
		}
	}
	void MarkLevelCompleted()
	{
		MadLevelProfile.SetCompleted(MadLevel.currentLevelName, true);
		completed = true;	
	}
	/// <summary>
	/// The fallback order is: continue through an extension if one can continue, then load the next
	/// level in the group, then return to the level select screen.
	/// </summary>
	IEnumerator WaitForAnimation()
	{
		Time.timeScale =1;
		yield return new WaitForSeconds(2f);
		if (completed)
		{
			if (MadLevel.hasExtension && MadLevel.CanContinue())
			{
				MadLevel.Continue();
			}
			else if (MadLevel.HasNextInGroup(MadLevel.Type.Level))
			{
				
				MadLevel.LoadNextInGroup(MadLevel.Type.Level);
			}
			else
			{
				LoadLevelSelectScreen();
			}
		}
		else
		{
			LoadLevelSelectScreen();
		}
	}
	/// <summary>
	/// If no "MainMenu" level is configured, the first level of type Other in the current group is
	/// loaded, chosen by its order value.
	/// </summary>
	public void LoadLevelSelectScreen(){
		if (MadLevel.activeConfiguration.FindLevelByName("MainMenu") != null)
		{
			MadLevel.LoadLevelByName("MainMenu");
		}
		else
		{
			// load first non-internal level from current group
			string groupName = MadLevel.currentGroupName;
			MadLevelConfiguration.Group group = MadLevel.activeConfiguration.FindGroupByName(groupName);
			IOrderedEnumerable<MadLevelConfiguration.Level> levels =
				from level in MadLevel.activeConfiguration.levels
					where level.groupId == @group.id && level.type == MadLevel.Type.Other
					orderby level.order
					select level;
			MadLevelConfiguration.Level firstLevel = levels.FirstOrDefault();
			if (firstLevel != null)
			{
				MadLevel.LoadLevelByName(firstLevel.name);
			}
			else
			{
				Debug.LogError("Cannot found level to get back to :-(");
			}
		}	
	}
}
