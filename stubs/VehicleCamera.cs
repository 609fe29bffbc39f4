// Plain stand-in for the follow camera asset: what it follows, and from how far and how high.
using UnityEngine;

public class VehicleCamera : MonoBehaviour
{
	public Transform target;
	public float distance, height;
}
