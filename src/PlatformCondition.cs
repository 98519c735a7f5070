/*
 * Condition that holds when the running platform appears in the inspector list, inverted by the
 * base class's revert flag.
 */
using System.Collections.Generic;
using Assets.Scripts.Unity.Conditions;
using UnityEngine;

[AddComponentMenu("Conditions/Platform")]
public class PlatformCondition : Condition
{
    #region Fields
    [SerializeField]
    private List<RuntimePlatform> platforms = new List<RuntimePlatform>();

    private bool platformAllowed;
    #endregion

    #region MonoBehaviour
    private void Awake()
    {
        // The platform is checked once here, so True reads false before Awake runs.
        this.platformAllowed = this.platforms.Contains(Application.platform);
    }
    #endregion

    #region Properties
    protected override bool True
    {
        get { return this.platformAllowed; }
    }
    #endregion
}
