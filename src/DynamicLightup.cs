/*
 * Turns the Light Up settings into a Lighter component that each frame sets the part's emission to
 * the colour or to black, and resets it to black when destroyed.
 */
using UnityEngine;

// Effect "Light Up": the part glows in colour (emission), flashing FlashRate times a second (0 = steady)
public class DynamicLightup : DynamicBehaviour
{
    public string colour = "1,0,0,1";
    public string FlashRate = "2";

    public override Created Apply()
    {
        return Add<Lighter>(L => { L.Hue = colour; L.FlashRate = FlashRate; });
    }

    public class Lighter : Effect
    {
        public string Hue;
        public string FlashRate;

        void Update()
        {
            float Rate = Number(FlashRate);
            // At Rate 2, (int)(Time.time*4) changes every 0.25 s, so the part is lit in alternate
            // quarter seconds.
            bool On = Active() && (Rate <= 0f || (int)(Time.time * Rate * 2f) % 2 == 0);
            Glow(On ? Colour(Hue) : new Color(0f, 0f, 0f, 1f));
        }

        void OnDestroy()
        {
            Glow(new Color(0f, 0f, 0f, 1f));
        }

        void Glow(Color C)
        {
            SetMaterialColour("_EmissionColor", C);
        }
    }
}
