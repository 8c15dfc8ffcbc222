using UnityEngine;

// Effect "Animate (Loop)": loops the part's animation at speed percent of maxspeed plays a second while enabled
public class DynamicAnimateLoop : DynamicBehaviour
{
    public string speed = "100";
    public string maxspeed = "1";

    public override Created Apply()
    {
        return Add<Looper>(L => { L.Speed = speed; L.MaxSpeed = maxspeed; });
    }

    public class Looper : Effect
    {
        public string Speed;
        public string MaxSpeed;
        float T;

        void Update()
        {
            if (Active())
            {
                T = (T + Fraction(Speed) * Number(MaxSpeed) * Time.deltaTime) % 1f;
                DynamicAnimate.Pose(GetComponent<Animation>(), T);
            }
        }
    }
}
