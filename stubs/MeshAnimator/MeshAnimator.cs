// Stand-in for the Mesh Animator asset's MeshAnimator: remembers which animation it was told to play, animates nothing.
using UnityEngine;

public class MeshAnimator : MonoBehaviour
{
	public string currentAnimation;

	public void Play(string animationName) { currentAnimation = animationName; }
}
