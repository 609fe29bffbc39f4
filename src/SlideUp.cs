/*
 * Moves a lifter up or down at 0.6 units per second while the slider is pushed past its centre,
 * and recentres the slider whenever the static released flag is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlideUp : MonoBehaviour
{

    public Slider slide;
    public Transform lifter;
    private float value;

    /// <summary>
    /// Static, so any code can set it; the next Update clears it and snaps the slider back to 0.5.
    /// </summary>
    public static bool released = false;

    

    // Use this for initialization
    void Start ()
    {
        released = false;
        slide.maxValue = 1.0f;
        slide.minValue = 0.0f;
        slide.value = 0.5f;
    }
	
	// Update is called once per frame
	void Update ()
    {
		if(slide.value > 0.5f)
        {
            // The bound is tested before moving, so the lifter can pass 3 or 1.3 by one frame's
            // step.
            if (lifter.position.y <= 3f)
            {
                value = slide.value;
                lifter.position = new Vector3(lifter.position.x, lifter.position.y + 0.6f * Time.deltaTime, lifter.position.z);
            }
        }
        else if (slide.value < 0.5f)
        {
            if (lifter.position.y >= 1.3f)
            {
                value = slide.value;
                lifter.position = new Vector3(lifter.position.x, lifter.position.y - 0.6f * Time.deltaTime, lifter.position.z);
            }
        }

        if(released)
        {
            released = false;
            slide.value = 0.5f;
        }
	}
}
