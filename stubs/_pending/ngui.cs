// Placeholder until the owning group's types land on main.
namespace UnityEngine
{
	public class Font : Object { }
	public class Material : Object { }
	public class AudioClip : Object { }
	public class AudioSource : Behaviour { }
}
