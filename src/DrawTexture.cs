using UnityEngine;

/// <summary>
/// Both Unity callbacks are empty, so attaching this does nothing.
/// </summary>
public class DrawTexture : MonoBehaviour {

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{

	}
}
