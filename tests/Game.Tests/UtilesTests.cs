using UnityEngine;
using Xunit;

[Collection("engine")]
public class UtilesTests
{
	[Fact]
	public void ChildrenByName()
	{
		var root = new GameObject("root");
		var mid = new GameObject("mid");
		var icon = new GameObject("icon");
		mid.transform.parent = root.transform;
		icon.transform.parent = mid.transform;
		icon.SetActive(false);
		Assert.Same(icon, utiles.findChildByName(root, "icon", false));
		Assert.Same(icon.transform, utiles.findChildByName<Transform>(root.transform, "icon", false));
		Assert.Null(utiles.findChildByName(root, "root", false));
		utiles.enableChildrenByName(root.transform, true, "icon");
		Assert.True(icon.activeSelf);
		utiles.ClearChildren(root.transform);
		Assert.Equal(0, root.transform.childCount);
		Object.DestroyImmediate(root);
	}

	[Fact]
	public void IdsAndMirrors()
	{
		Assert.Equal("1077", utiles.GetFirstPartId("1077_#$_com.norvotor.turboleague"));
		Assert.Equal("1077", utiles.GetFirstPartId("1077"));
		Assert.Equal(new Vector3(-1, 2, 3), mathUtiles.MirrorPos(new Vector3(1, 2, 3), Vector3.right));
		Assert.Equal(3, mathUtiles.ToInt(2.9999f));
	}
}
