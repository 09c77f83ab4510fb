/*
 * Caches its UILabel and counts the SceneProgressBarUpdate messages that SceneProgressBar sends
 * each frame while loading.
 */
using UnityEngine;

public class SceneLoadingLabel : MonoBehaviour
{

	UILabel label;
	int updateCount;
	public SceneLoadingLabel()
	{
	}

	void Awake()
	{
		label = this.GetComponent<UILabel>();
	}
	void Start()
	{
		label = this.GetComponent<UILabel>();
	}
	void SceneProgressBarUpdate(SceneProgressBar progress)
	{
		updateCount++;
	}
}
