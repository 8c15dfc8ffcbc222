// Part of the stand-in for the Unity engine: textures as state only (nothing is drawn).
namespace UnityEngine
{
    public class Texture : Object
    {
        protected Texture() { }
    }

    public sealed class Texture2D : Texture
    {
        internal byte[] data;

        // from downloaded image bytes (WWW.texture); the image is not decoded
        internal Texture2D(byte[] data) { this.data = data; }
    }
}
