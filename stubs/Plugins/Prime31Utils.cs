// Stand-in for the Prime31 utilities: logObject writes the object to the log.
namespace Prime31
{
	public static class Utils
	{
		public static void logObject(object obj)
		{
			UnityEngine.Debug.Log(System.Convert.ToString(obj));
		}
	}
}
