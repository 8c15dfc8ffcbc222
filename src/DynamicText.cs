/*
 * Creates a child GameObject with a UI Text under the part, plus a Labeller that each frame shows
 * or hides it by the enabled condition and reapplies its offset, scale, colour and caption from
 * the strings.
 */
using UnityEngine;
using UnityEngine.UI;

// Effect "Add Text": a label at offset from the part; text "[Prop]" shows the property's value
public class DynamicText : DynamicBehaviour
{
    public string text = "";
    public string offset = "0,2,0";
    public string size = "1,1,1";
    public string color = "0,0,0,0.8";

    public override Created Apply()
    {
        GameObject G = new GameObject();
        G.name = "DynamicText";
        // Passing false for worldPositionStays puts the new child at the part's local origin until
        // the first Update applies the offset.
        G.transform.SetParent(gameObject.transform, false);
        Created C = Add<Labeller>(L => { L.Caption = text; L.Offset = offset; L.Size = size; L.Hue = color; L.Label = G.AddComponent<Text>(); });
        C.Objects = new GameObject[] { G };
        return C;
    }

    public class Labeller : Effect
    {
        public string Caption;
        public string Offset;
        public string Size;
        public string Hue;
        public Text Label;

        void Update()
        {
            Label.gameObject.SetActive(Active());
            Label.transform.localPosition = Vector(Offset);
            Label.transform.localScale = Vector(Size);
            Label.color = Colour(Hue);
            if (!string.IsNullOrEmpty(Caption) && Caption[0] == '[')
            {
                // Only a leading bracket is checked; the caption is empty while the property
                // cannot be found.
                SharedVariable V = Var(Caption.Substring(1, Caption.Length - 2));
                Label.text = V != null ? V.Value : string.Empty;
            }
            else
            {
                Label.text = Caption;
            }
        }
    }
}
