/*
 * Builds a Tinter that each frame sets the part's _Tint material colour: white while disabled or
 * destroyed, otherwise a cosine blend from coloura toward colourb.
 */
using UnityEngine;

// Effect "Tint": tints the part coloura, fading to colourb and back FlashRate times a second (0 = steady)
public class DynamicTint : DynamicBehaviour
{
    public string coloura = "0.75,1,0.75,1";
    public string colourb = "1,0.75,0.75,1";
    public string FlashRate = "0";

    public override Created Apply()
    {
        return Add<Tinter>(T => { T.ColourA = coloura; T.ColourB = colourb; T.FlashRate = FlashRate; });
    }

    public class Tinter : Effect
    {
        public string ColourA;
        public string ColourB;
        public string FlashRate;

        void Update()
        {
            if (!Active())
            {
                Tint(new Color(1f, 1f, 1f, 1f));
                return;
            }
            // Phase runs from 0 to 1 and back. At FlashRate 1 it is 0 at whole seconds, giving
            // coloura, and 1 at half seconds, giving pure colourb.
            float Phase = 0.5f - Mathf.Cos(Time.time * Number(FlashRate) * TwoPi) * 0.5f;
            Tint(Color.Lerp(Colour(ColourA), Colour(ColourB), Number(FlashRate) > 0f ? Phase : 0f));
        }

        void OnDestroy()
        {
            Tint(new Color(1f, 1f, 1f, 1f));
        }

        void Tint(Color C)
        {
            SetMaterialColour("_Tint", C);
        }
    }
}
