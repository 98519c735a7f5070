/*
 * Adapts the statistics session interface to the static FlurryAndroid calls. Start and End open
 * and close a Flurry session, and Send logs an event named by the statistic's Id with its
 * Parameters.
 */
using System.Collections.Generic;

namespace UnityLib.Statistics.Flurry
{
    class FlurryAndroidStatistics : IStatisticsSession
    {
        #region IStatisticsSession implementation

        void IStatisticsSession.Start (string api)
        {
            FlurryAndroid.onStartSession(api, false, false);
        }

        void IStatisticsSession.Send (IStatistic statistic)
        {
            LogEvent(statistic.Id, statistic.Parameters);
        }

        void IStatisticsSession.End ()
        {
            FlurryAndroid.onEndSession();
        }

        #endregion

        static void LogEvent(string eventName, Dictionary<string, string> parameters)
        {
            // Null or empty parameters use the overload that takes no parameter dictionary.
            if (parameters == null || parameters.Count == 0)
            {
                FlurryAndroid.logEvent(eventName, false);
            }
            else
            {
                FlurryAndroid.logEvent(eventName, parameters, false);
            }
        }
    }
}
