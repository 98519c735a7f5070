/*
 * Measures frame rate with a coroutine that wakes every updateInterval seconds and divides the
 * frames counted since its last wake by that interval. FrameRate starts at the target frame rate
 * until the first sample is taken.
 */
using System.Collections;
using UnityEngine;

public class FpsCounter : MonoBehaviour
{
    #region Fields
    private int lastFrameCount;
    [SerializeField]
    private float updateInterval = 1f;

    #endregion

    #region Properties
    /// <summary>
    ///     Current frame rate.
    /// </summary>
    public float FrameRate { get; private set; }
    #endregion

    #region Unity
    protected void Start()
    {
        // A negative target such as -1 clamps to 0.
        this.FrameRate = Mathf.Clamp(Application.targetFrameRate, 0, Application.targetFrameRate);
        // Raises the interval to at least Time.maximumDeltaTime and leaves larger values
        // unchanged.
        this.updateInterval = Mathf.Clamp(this.updateInterval, Time.maximumDeltaTime, this.updateInterval);
        this.lastFrameCount = Time.frameCount;
        this.StartCoroutine(this.CountFps());
    }
    #endregion

    private IEnumerator CountFps()
    {
        while (this.updateInterval > 0f)
        {
            yield return new WaitForSeconds(this.updateInterval);

            // For example, 30 frames over a 0.5 s interval gives 60.
            this.FrameRate = (Time.frameCount - this.lastFrameCount) / this.updateInterval;
            this.lastFrameCount = Time.frameCount;
        }
    }
}
