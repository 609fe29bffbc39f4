/*
 * Detects a reverse-parking manoeuvre from the ground tags under the four wheels, and tracks enemy
 * hits against three health icons. In reverse gear, back is set once wheels 2 and 3 alone sit on
 * the bay, and only then does parkingBar fill while all four stay on it. A full bar freezes the
 * body and sets GamePlay.isParked. Each enemy hit uses up one icon, and a delayed coroutine flags
 * failure at zero health.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class GameController : MonoBehaviour {

	/// <summary>
	/// Update indexes four entries: 0 and 1 form one pair, and 2 and 3 form the pair that must
	/// enter the bay first when reversing.
	/// </summary>
	public WheelCollider[] wheels ;
	public int points;

	public Image parkingBar;
	public Image[] damage;
	public bool reverse;
	public bool back;

	public Text parkguide;

	public static GameController ins;
    public GameObject parkingSprite;
	/// <summary>
	/// Starts at 3, so damage needs at least three icons. Each hit decrements it before using it as
	/// the index, so successive hits use damage[2], then 1, then 0.
	/// </summary>
	int healthCount=3;

	private bool levelup;

	void Start()
	{
        parkingSprite.SetActive(false);

        for (int i = 0; i < damage.Length; i++)
        {
            damage[i].GetComponent<Animator>().enabled = false;
        }
        parkingBar.enabled = false;
        parkguide.enabled = false;

		if (ins == null) {
			ins = this;
		} else {
			return;
		}
	}

	// Update is called once per frame
	void Update () {

		if (reverse==true) {

			WheelHit wheel1;
			WheelHit wheel2;
			WheelHit wheel3;
			WheelHit wheel4;

    			// All four wheels must touch ground, otherwise the whole check is skipped this
    			// frame and the bar keeps its fill.
    			if (wheels [0].GetGroundHit (out wheel1) && wheels [1].GetGroundHit (out wheel2) && wheels [2].GetGroundHit (out wheel3) && wheels [3].GetGroundHit (out wheel4)) {

                    // Entering with wheel 0 or 1 while 2 and 3 are not both inside shows the
                    // prompt and discards progress.
                    if (wheel3.collider.gameObject.tag != "Parking" || wheel4.collider.gameObject.tag != "Parking")
                        {
                        if (wheel1.collider.gameObject.tag == "Parking" || wheel2.collider.gameObject.tag == "Parking")
                        {
                            parkguide.enabled = true;
                            parkguide.text = "Reverse Parking ";
                            back = false;
                            parkingBar.fillAmount = 0;
                        }
                    }

                    if (GetComponent<RCCCarControllerV2>().reverseGear == true)
                    {
                        if(wheel3.collider.gameObject.tag != "Parking" || wheel4.collider.gameObject.tag != "Parking")
                        {
                            back = false;
                            parkingBar.fillAmount = 0;
                        }
                        // Only wheels 2 and 3 inside with 0 and 1 outside proves a reverse entry;
                        // back stays true until one of wheels 2 or 3 leaves.
                        if (wheel3.collider.gameObject.tag == "Parking" && wheel4.collider.gameObject.tag == "Parking" && wheel1.collider.gameObject.tag != "Parking" &&  wheel2.collider.gameObject.tag != "Parking")
                        {
                            back = true;
                        }

                        if (wheel1.collider.gameObject.tag == "Parking" && wheel2.collider.gameObject.tag == "Parking" && wheel3.collider.gameObject.tag == "Parking" && wheel4.collider.gameObject.tag == "Parking" && back == true)
                        {
                            parkingSprite.SetActive(true);
                            parkingBar.enabled = true;
                            // Adds 0.02 per frame, so the bar fills in about 50 frames. Image
                            // clamps fillAmount to 0..1, which lets the exact comparison below
                            // reach 1.
                            parkingBar.fillAmount = parkingBar.fillAmount + 0.02f;
                            if (parkingBar.fillAmount == 1.0f)
                            {
                                GamePlay.isParked = true;
                                GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
                                if (!levelup)
                                {
                                    levelup = true;

                                }
                            }
                        }
                    }
				    } 
		    }

		// A new coroutine starts on every frame the guide is visible; the earliest one hides it
		// about three seconds after it appeared.
		if (parkguide.isActiveAndEnabled) {

			StartCoroutine (EnabledDisabled ());
		}
	}

	IEnumerator EnabledDisabled(){
		yield return new WaitForSeconds (3);

		parkguide.enabled = false;
	}

	void OnCollisionEnter(Collision col)
	{
		// The healthCount check ignores hits once all icons are used, keeping the index
		// non-negative.
		if (col.gameObject.tag == "Enemy" && healthCount > 0) {

			print ("Enemy");
            healthCount -= 1;
            damage[healthCount].GetComponent<Animator>().enabled = true;
			damage[healthCount].GetComponent<Animator>().Play ("damage");
			StartCoroutine (DestroySprite(healthCount));
		}
	}


	IEnumerator DestroySprite(int index){
        
		yield return new WaitForSeconds (2);
		// Hides the icon that this hit animated, even when another hit came during the wait.
		damage [index].enabled = false;
		// Checked after the delay, so failure is flagged two seconds after the last hit.
		if (healthCount == 0) {

			GamePlay.levelFailedTriq = true;
		}
	}
}
