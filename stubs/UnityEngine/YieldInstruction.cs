// Stand-in for the Unity engine (UnityEngine): YieldInstruction, the base of what a coroutine may wait for.
namespace UnityEngine
{
	public class YieldInstruction
	{
	}
}
