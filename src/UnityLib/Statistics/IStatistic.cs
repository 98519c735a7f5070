using System.Collections.Generic;

namespace UnityLib.Statistics
{
    /// <summary>
    /// One analytics event: its name and its parameters.
    /// </summary>
    public interface IStatistic
    {
        string Id { get; }

        Dictionary<string, string> Parameters { get; }
    }
}
