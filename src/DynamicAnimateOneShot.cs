using UnityEngine;

// Effect "Animate (One Shot)": plays the part's animation once, at maxspeed plays a second, each time it becomes enabled
public class DynamicAnimateOneShot : DynamicBehaviour
{
    public string maxspeed = "1";

    public override Created Apply()
    {
        return Add<Shot>(S => { S.MaxSpeed = maxspeed; });
    }

    public class Shot : Effect
    {
        public string MaxSpeed;
        float T;

        void Update()
        {
            if (!Active())
            {
                T = 0f;
                return;
            }
            if (T < 1f)
            {
                T += Number(MaxSpeed) * Time.deltaTime;
                DynamicAnimate.Pose(GetComponent<Animation>(), T < 1f ? T : 1f);
            }
        }
    }
}
