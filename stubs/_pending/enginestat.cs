// Temporary placeholders for types owned by the core and enginecomp; deleted once they land on main.
namespace UnityEngine
{
    public class Object { public static bool operator ==(Object a, Object b) { return ReferenceEquals(a, b); } public static bool operator !=(Object a, Object b) { return !ReferenceEquals(a, b); } }
    public class Component : Object { public Transform transform; }
    public class Behaviour : Component { public bool enabled; }
    public class MonoBehaviour : Behaviour { }
    public class Transform : Component { public Vector3 position, localScale; }
    public class Camera : Behaviour { public Ray ScreenPointToRay(Vector3 p) { return default(Ray); } public Vector3 WorldToScreenPoint(Vector3 p) { return p; } }
    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class RenderTexture : Texture { }
    public enum RenderTextureFormat { Default, Depth, R8 }
    public class Material : Object { }
    public class Mesh : Object { }
    public class Font : Object { }
    public class Sprite : Object { }
}
