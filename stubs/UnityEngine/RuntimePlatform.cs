// Stand-in for the Unity engine (UnityEngine): RuntimePlatform
namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		OSXWebPlayer = 3,
		OSXDashboardPlayer = 4,
		WiiPlayer = 6,
		IPhonePlayer = 8,
		PS3 = 9,
		XBOX360 = 10,
		Android = 11
	}
}
