// Part of the stand-in for the Unity engine: base of Text and Image.
namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : Graphic
    {
    }
}
