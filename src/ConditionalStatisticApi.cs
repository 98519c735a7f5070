/*
 * At startup, finds the first API key entry whose condition holds and copies its key and
 * report-on-pause flag onto the StatisticsManager singleton, then disables itself.
 */
using Assets.Scripts.Unity;
using Assets.Scripts.Unity.Conditions;
using Assets.Scripts.Unity.Data;
using UnityEngine;

[AddComponentMenu("Statistics/Conditional Statistic Api")]
public sealed class ConditionalStatisticApi : MonoBehaviour
{
    #region Fields
    [SerializeField]
    private ApiKey[] apiKeys;

    [SerializeField]
    private string amazonApiKey;
    #endregion

    private void Awake()
    {
        foreach (var apiKey in this.apiKeys)
        {
            var condition = apiKey.Value;

            // Entries with no condition are skipped, and the break ignores any later match, so the
            // order of the array sets priority.
            if (condition != null && condition.Held)
            {
                SingletonComponent<StatisticsManager>.Instance.reportOnPause = apiKey.reportOnPause;
                SingletonComponent<StatisticsManager>.Instance.ApiKey = apiKey.Key;
                break;
            }
        }
        
        // The component disables itself whether or not an entry matched.
        this.enabled = false;
    }

    [System.Serializable]
    public class ApiKey : UnityKeyValuePair<string, Condition>
    {
        public bool reportOnPause;
    }
}
