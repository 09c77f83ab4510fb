// Temporary placeholders for types owned by enginecomp; deleted once they land on main.
namespace UnityEngine
{
    public class Camera : Behaviour { public Ray ScreenPointToRay(Vector3 p) { return default(Ray); } public Vector3 WorldToScreenPoint(Vector3 p) { return p; } }
    public class Texture : Object { }
    public class Texture2D : Texture { public Texture2D(int w, int h) { } public bool LoadImage(byte[] b) { return true; } }
    public class TextAsset : Object { public TextAsset(string t) { } public TextAsset(byte[] b) { } }
    public class RenderTexture : Texture { }
    public enum RenderTextureFormat { Default, Depth, R8 }
    public class Material : Object { }
    public class Mesh : Object { }
    public class Font : Object { }
    public class Sprite : Object { }
    public class Rigidbody : Component { } public class Renderer : Component { } public class Collider : Component { } public class AudioSource : Behaviour { }
    public class Animation : Behaviour { } public class Light : Behaviour { } public class ParticleEmitter : Component { } public class ConstantForce : Behaviour { }
}
