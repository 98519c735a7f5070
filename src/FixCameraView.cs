/*
 * Sets the attached camera's orthographic size to 477 times the aspect-ratio factor, rounded, so a
 * factor of 1.25 gives 596.
 */
using UnityEngine;

public class FixCameraView : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	    if (GetComponent<Camera> () != null)
	    {
	        GetComponent<Camera> ().orthographicSize = Mathf.RoundToInt (477.0f * Data.Instance.aspect_ratio_diff);
	    }
	}
}
