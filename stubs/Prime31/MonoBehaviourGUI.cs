// Stand-in for Prime31's MonoBehaviourGUI, the base class of its demo scenes: a plain MonoBehaviour.
namespace Prime31
{
	public class MonoBehaviourGUI : UnityEngine.MonoBehaviour
	{
	}
}
