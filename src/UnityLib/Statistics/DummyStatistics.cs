/*
 * A session whose every call does nothing, usable wherever an IStatisticsSession is expected when
 * no data should be sent.
 */
namespace UnityLib.Statistics
{
    class DummyStatistics : IStatisticsSession
    {
        #region IStatisticsSession implementation
        void IStatisticsSession.Start (string api)
        {
        }

        void IStatisticsSession.Send (IStatistic statistic)
        {
        }

        void IStatisticsSession.End ()
        {
        }
        #endregion
    }
}
