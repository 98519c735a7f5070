namespace UnityLib.Statistics
{
    /// <summary>
    /// An analytics back end: Start opens the session with the api key, End closes it.
    /// </summary>
    interface IStatisticsSession
    {
        void Start (string api);

        void Send (IStatistic statistic);

        void End ();
    }
}
