// Stand-in for NGUI's table, anchor and draggable camera: they hold their layout values; the draggable camera moves when dragged.
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
	public bool repositionNow;

	public List<Transform> children
	{
		get
		{
			List<Transform> list = new List<Transform>();
			for (int i = 0; i < transform.childCount; i++) list.Add(transform.GetChild(i));
			return list;
		}
	}

	void LateUpdate() { if (repositionNow) Reposition(); }

	// Widgets have no drawn size here, so only the request is cleared.
	public void Reposition() { repositionNow = false; }
}

public class UIAnchor : MonoBehaviour
{
	public Vector2 relativeOffset;
}

public class UIDraggableCamera : MonoBehaviour
{
	public Transform rootForBounds;

	public void Drag(Vector2 delta)
	{
		transform.localPosition -= new Vector3(delta.x, delta.y, 0f);
	}
}

public class UIDragCamera : MonoBehaviour
{
	public UIDraggableCamera draggableCamera;

	void OnDrag(Vector2 delta)
	{
		if (enabled && draggableCamera != null) draggableCamera.Drag(delta);
	}
}
