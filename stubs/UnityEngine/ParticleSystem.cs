// Stand-in for the Unity engine (UnityEngine): ParticleSystem, whether it emits (no particles exist).
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public bool enableEmission = true;
	}
}
