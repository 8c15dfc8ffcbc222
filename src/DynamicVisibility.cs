/*
 * Adds a Hider that turns off the part's own Renderer while enabled, and turns it back on
 * otherwise and on destruction.
 */
using UnityEngine;

// Effect "Invisible": hides the part while enabled
public class DynamicVisibility : DynamicBehaviour
{
    public override Created Apply()
    {
        return Add<Hider>(H => { });
    }

    public class Hider : Effect
    {
        void Update()
        {
            Show(!Active());
        }

        void OnDestroy()
        {
            Show(true);
        }

        void Show(bool On)
        {
            Renderer R = GetComponent<Renderer>();
            if (R != null)
            {
                R.enabled = On;
            }
        }
    }
}
