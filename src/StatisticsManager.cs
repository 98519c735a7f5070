/*
 * Scene singleton that owns one static statistics session, created lazily and started with the API
 * key. It routes Statistic events to that session and ends and restarts it around pause and quit
 * as its flags allow.
 */
using UnityEngine;
using UnityLib.Statistics;
using UnityLib.Statistics.Flurry;
using Assets.Scripts.Unity;

[AddComponentMenu("Statistics/Statistics Manager")]
public sealed class StatisticsManager : SingletonComponent<StatisticsManager>
{
	[SerializeField]
	public bool reportOnPause;

	[SerializeField]
	private string apiKey = string.Empty;

	[SerializeField]
	private bool reportOnExit = true;

	/// <summary>
	/// Static, so every instance shares it. Once created it is never replaced, so a later ApiKey
	/// value reaches the session only through a Start on resume from pause.
	/// </summary>
	private static IStatisticsSession _session = null;

	public string ApiKey
	{
		set
		{
			apiKey = value;
			InitSession();
		}
	}

	public void Send(IStatistic statistic)
	{
		if (Session != null)
		{
			Session.Send(statistic);
		}
	}

	#region MonoBehaviour
	private void Awake()
	{
		EnsureSingleton();
		InitSession();
	}
	
	private void OnApplicationPause(bool pause)
	{
		if (reportOnPause)
		{
			if (pause)
			{
				Session.End();
			}
			else
			{
				Session.Start(apiKey);
			}
		}
	}
	
	protected override void OnApplicationQuit()
	{
		if (reportOnExit)
		{
			Session.End();
		}
		
		base.OnApplicationQuit();
	}
	#endregion MonoBehaviour

	protected internal override bool IsInterlevel
	{
		get
		{
			return true;
		}
	}
	
	private IStatisticsSession Session
	{
		get
		{
			InitSession();
			return _session;
		}
	}
	
	private void InitSession()
	{
		if (_session == null)
		{
			// We can switch between "Statistics" types simply changing this line.
			_session = new FlurryAndroidStatistics();
			_session.Start(apiKey);
		}
	}
}
