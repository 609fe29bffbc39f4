/*
 * Drives the main menu panels. Start hides the exit, settings and rate panels, and each button
 * then changes which panel is visible. The back key and Exit show the rate panel first. From
 * there, Later leads to the exit confirmation, where Yes quits and No returns to the main panel.
 * The steering choice is saved in PlayerPrefs under "optSteering", and the click sound plays
 * through PlayClipAtPoint.
 */
using UnityEngine;
using UnityEngine.UI;
using MadLevelManager;

public class MainMenu : MonoBehaviour {
	public GameObject exitPanel;
	public GameObject settings;
	public GameObject mainPanel;
	int curLevel;
	
	public Button volumeBtn;

	AudioSource audio;
	
	public AudioClip click;

	public GameObject ratePanel;
	// Use this for initialization
	void Start () {
		exitPanel.SetActive(false);
		settings.SetActive(false);
		ratePanel.SetActive(false);
		audio = GetComponent<AudioSource>();
		Time.timeScale = 1;
		ConsoliAds.Instance.initialize(true);
	}
	
	// Update is called once per frame
	void Update () {
		curLevel = PlayerPrefs.GetInt("Levels");
		// GetKeyDown is true only on the frame the key goes down, so holding the key does not
		// replay the click.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			mainPanel.SetActive(false);
			ratePanel.SetActive(true);
			AudioSource.PlayClipAtPoint(click,transform.position);
		}
	}

	public void Play()
	{
		AudioSource.PlayClipAtPoint(click,transform.position);
		// The scene load is only requested here, so the ad call below still runs.
		Application.LoadLevel("SelectLevel");
		ConsoliAds.Instance.ShowInterstitial(0);
	}
	public void Exit()
	{
		mainPanel.SetActive(false);
		ratePanel.SetActive(true);
		AudioSource.PlayClipAtPoint(click,transform.position);
	}
	public void RateUs()
	{
		mainPanel.SetActive(false);
		ratePanel.SetActive(true);
	}
	/// <summary>
	/// Opens the store page in the browser and goes back to the main panel.
	/// </summary>
	public void Now()
	{
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.construction.excavator");
		mainPanel.SetActive(true);
		ratePanel.SetActive(false);
	}
	public void CloseRatePanel()
	{
		mainPanel.SetActive(true);
		ratePanel.SetActive(false);
	}
	public void Later()
	{
		AudioSource.PlayClipAtPoint(click,transform.position);
		ratePanel.SetActive(false);
		exitPanel.SetActive(true);
		mainPanel.SetActive(false);
	}
	public void Yes()
	{
		AudioSource.PlayClipAtPoint(click,transform.position);
		Application.Quit();
	}

	public void No()
	{
		AudioSource.PlayClipAtPoint(click,transform.position);
		exitPanel.SetActive(false);
		mainPanel.SetActive(true);
	}
	public void moregames()
	{
		Application.OpenURL("https://play.google.com/store/apps/developer?id=Example+Studio+Games");
	}
	public void ClosePlayPanel()
	{
		AudioSource.PlayClipAtPoint(click,transform.position);
		mainPanel.SetActive(true);
	}
	public void Settings()
	{
		AudioSource.PlayClipAtPoint(click,transform.position);
		settings.SetActive(true);
		mainPanel.SetActive(false);

	}
	public void CloseSettingPanel()
	{
		AudioSource.PlayClipAtPoint(click,transform.position);
		settings.SetActive(false);
		mainPanel.SetActive(true);
		
	}

	public void optTouch(){
		AudioSource.PlayClipAtPoint(click,transform.position);
		PlayerPrefs.SetString("optSteering","Touch");
		mainPanel.SetActive(true);
		settings.SetActive(false);
	}
	
	public void optSteer(){
		AudioSource.PlayClipAtPoint(click,transform.position);
		PlayerPrefs.SetString("optSteering","Steer");
		mainPanel.SetActive(true);
		settings.SetActive(false);
	}
	

	/// <summary>
	/// Switches the global listener volume between 0 and 1. The button sprite is loaded by name
	/// from Resources, so sprites named "off" and "on" must exist there.
	/// </summary>
	public void triggerAudio(){
		if(AudioListener.volume > 0){
			AudioListener.volume = 0f;
			volumeBtn.GetComponent<Image>().sprite = Resources.Load<Sprite>("off");
		}else{
			AudioListener.volume = 1f;
			volumeBtn.GetComponent<Image>().sprite = Resources.Load<Sprite>("on");
		}
	}
}
