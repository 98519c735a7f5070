/*
 * Base component for a named statistic event. Each subclass supplies its own Parameters. Awake
 * caches the StatisticsManager singleton, and Send passes the statistic to that manager, which
 * forwards it to the active session.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityLib.Statistics;
using Assets.Scripts.Unity;

namespace Assets.Scripts.Unity.Statistics
{
    public abstract class Statistic : MonoBehaviour, IStatistic
    {
        private StatisticsManager manager;

        [SerializeField]
        private string id = string.Empty;

        #region IStatistic implementation

        string IStatistic.Id
        {
            get { return id; }
        }

        #endregion
        
        public void Send()
        {
            if (manager != null)
            {
                manager.Send(this);
            }
        }
        
        public abstract Dictionary<string,string> Parameters { get; }

        #region MonoBehaviour

        /// <summary>
        /// Subclasses that override Awake must call this base, or manager stays null and Send
        /// silently does nothing.
        /// </summary>
        protected virtual void Awake()
        {
            manager = SingletonComponent<StatisticsManager>.Instance;
        }
        
        protected virtual void OnEnable()
        {
        }
        #endregion
        
        public override string ToString()
        {
            var parameters = Parameters;
            if (parameters == null || parameters.Count == 0)
            {
                return id;
            }
            
            // With id "level_end" and one entry score=10 this yields level_end([score, 10]),
            // because KeyValuePair.ToString puts brackets around each pair.
            return string.Format("{0}({1})", id, string.Join(",",
                parameters.Select(kvp => kvp.ToString()).ToArray()));
        }
    }
}
