// Part of the stand-in for the Unity engine: textures as state only (nothing is drawn).
namespace UnityEngine
{
    public class Texture : Object
    {
        protected Texture() { }
    }

    public sealed class Texture2D : Texture
    {
        // from downloaded image bytes (WWW.texture); the image is not kept
        internal Texture2D() { }
    }
}
