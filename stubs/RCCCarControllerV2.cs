// Plain stand-in for the RCC car controller asset (car physics): only the reverse gear that the player's
// reverse input sets.
using UnityEngine;

public class RCCCarControllerV2 : MonoBehaviour
{
	public bool reverseGear;
}
