/*
 * Shows the average frames per second in an attached GUIText, refreshed every updateInterval
 * seconds, and logs the lowest and highest averages seen when destroyed.
 */
using UnityEngine;

public class HUDFPS : MonoBehaviour
{
	public float updateInterval = 0.5f;
	
	private float accum = 0; 
	private int frames = 0; 
	private float timeleft;
	private float MiniMal_FPS ;
	private float Max_FPS ;
	
	void Start()
	{
		// Without a GUIText the component disables itself, so Update never runs.
		if( !guiText )
		{
			Debug.Log("UtilityFramesPerSecond needs a GUIText component!");
			enabled = false;
			return;
		}
		timeleft = updateInterval;  
	}
	
	void Update()
	{
		timeleft -= Time.deltaTime;
		// Each frame adds its timeScale-adjusted rate. Frames of 0.02 s and 0.025 s at timeScale 1
		// average (50 + 40) / 2 = 45.
		accum += Time.timeScale/Time.deltaTime;
		++frames;
		
		// Interval ended - update GUI text and start new interval
		if( timeleft <= 0.0 )
		{
			//update stats
			float fps = accum/frames;
			string format = System.String.Format("{0:F2} FPS",fps);
			if (fps >Max_FPS )
				Max_FPS = fps;
			// The minimum starts at 0, so the first interval seeds it from the maximum.
			if (MiniMal_FPS == 0)
				MiniMal_FPS = Max_FPS ;
			if (fps < MiniMal_FPS)
				MiniMal_FPS = fps; 
			guiText.text = format;
			timeleft = updateInterval;
			accum = 0.0F;
			frames = 0;
		}
	}
	
	void OnDestroy()
	{
		Debug.Log("MiniMalFPS: " + string.Format("{0:F2} FPS", MiniMal_FPS) + " MaxFPS: "+string.Format("{0:F2} FPS", Max_FPS));
	}
}
