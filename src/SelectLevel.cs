/*
 * Each button handler writes the chosen task name from GetConstant into PlayerPrefs under
 * "currentTask", where GamePlay reads it in Start.
 */
using UnityEngine;

public class SelectLevel : MonoBehaviour {
	public GameObject bulldoze;
	public GameObject lift_blocks;
	public GameObject transport_vehicles;

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	public void  BulldozeArea()
	{
		PlayerPrefs.SetString("currentTask",GetConstant.BULLDOZE_AREA);
	}
	public void LiftBlocks()
	{
		PlayerPrefs.SetString("currentTask",GetConstant.LIFT_BLOCKS);
	}
	public void TransportVehicles()
	{
		PlayerPrefs.SetString("currentTask",GetConstant.TRANSPORT_VEHICLE);
	}
}
