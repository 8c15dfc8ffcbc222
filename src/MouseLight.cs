using UnityEngine;

public class MouseLight : MonoBehaviour {
    //Light we move
    public Light Target;
    //Layers we should match against
    public LayerMask Layers;

    //Active camera
    Camera C;
    Camera Cam;

    //Fade in and out over a second
    float LightIntensity = 0.0f;
    bool FadeIn = true;
    float LightTiming = -1.0f;    
    public float Intensity = 5.0f;

    bool WasLit = false;

    private void Start()
    {
        Target.enabled = false;
        WasLit = false;

        //Cache the main camera for speed
        C = Camera.main;
    }

    // Update is called once per frame
    void Update () {
        //Cache the camera if needed
        if (C == null)
        {
            C = Camera.main;
            if (C == null)
                return;
        }
        //If we use multiple cameras, then enable one at a time
        if (!C.gameObject.activeInHierarchy)
            return;

        //Fire a raycast with the current cameras position
        Ray R = C.ScreenPointToRay(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
        RaycastHit Hit = new RaycastHit();
        if(Physics.Raycast(R,out Hit,1000,Layers))
        {
            Target.gameObject.transform.position = Hit.point + Hit.normal;
            if(!WasLit || Target.enabled == false)
            {                
                // Starts the fade-in part way along, at the light's current level. For example,
                // with Intensity 5 and a current level of 2.5, T starts at 0.5.
                LightTiming = Time.time - (LightIntensity / Intensity);//Offset so we fade starting at the current light level
                WasLit = true;
                FadeIn = true;
                Target.enabled = true;
            }
        }
        else
        {
            if(WasLit)
            {
                // The fade-out starts at the light's current level, as the fade-in does.
                LightTiming = Time.time - (1.0f - LightIntensity / Intensity);
                FadeIn = false;
            }
            WasLit = false;
        }
        //Do the light stuff
        if (LightTiming > -1)
        {
            // Each fade lasts one second of game time. The clock runs only while LightTiming is
            // above -1.
            float Elapsed = Time.time - LightTiming;
            float T = Elapsed;
            //Reverse direction
            if (!FadeIn)
                T = 1.0f - T;
            LightIntensity = Mathf.SmoothStep(0, Intensity, T);
            // Snaps to the exact end value so SmoothStep rounding cannot leave the light slightly
            // on or off.
            if (Elapsed >= 1.0f)
            {                
                if(FadeIn)
                {
                    LightIntensity = Intensity;
                }
                else
                    LightIntensity = 0.0f;

                LightTiming = -1.0f;
            }
            Target.intensity = LightIntensity;
            // The light is switched off only at the end of a fade-out, never during a fade-in.
            if (LightIntensity == 0.0f && !FadeIn)
                Target.enabled = false;
        }
	}
}
