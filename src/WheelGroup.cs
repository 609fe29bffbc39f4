/*
 * Holds a left and right WheelCollider pair plus motor and steering flags; marked serializable so
 * Unity can save it and show it in the Inspector.
 */
using UnityEngine;

[System.Serializable]
public class WheelGroup 
{
    public WheelCollider leftWheel;
    public WheelCollider rightWheel;
    public bool motor;
    public bool steering;
}
