// Part of the stand-in for the Unity engine: UI image (colour only).
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
    }
}
