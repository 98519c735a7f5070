// Stand-in for the Chartboost ads plug-in: no ad is ever shown; showInterstitial reports a load failure on a later frame.
using System;

namespace Chartboost
{
	public static class CBBinding
	{
		public static void showInterstitial(string location)
		{
			PluginCallbacks.Later(delegate { CBManager.FailToLoadInterstitial(location); });
		}
	}

	public static class CBManager
	{
#pragma warning disable 0067
		public static event Action<string> didCloseInterstitialEvent;
		public static event Action<string> didClickInterstitialEvent;
#pragma warning restore 0067
		public static event Action<string> didFailToLoadInterstitialEvent;

		internal static void FailToLoadInterstitial(string location)
		{
			if (didFailToLoadInterstitialEvent != null)
				didFailToLoadInterstitialEvent(location);
		}
	}

	// Game glue: the level-complete window counts its showings here.
	public static class CBUIManager
	{
		public static int chartboostCounter;
	}
}
