// Plain stand-in for the Firebase analytics helper: it prints the event and sends nothing.
using UnityEngine;

public class firebase
{
	public static readonly firebase f_base = new firebase();

	public void AnalyticsLevelUp() => Debug.Log("Analytics event: level up");
}
