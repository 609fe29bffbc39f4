/*
 * Shared string constants; SelectLevel stores three of them in PlayerPrefs under "currentTask",
 * which GamePlay reads back in Start.
 */
using UnityEngine;

public class GetConstant : MonoBehaviour {
	public static string BULLDOZE_AREA = "Bulldoze";
	public static string TRANSPORT_VEHICLE = "Transport Vehicle";
	public static string LIFT_BLOCKS = "Lift Blocks";
	public static string OPEN_ARM= "Open Arm";
	public static string FOLD_ARM="Fold Arm";
	public static string MOVE="move";
	public static string IDLE="Idle";
	public static string BACKWARD="reverse";
	
}
