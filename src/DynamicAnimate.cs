using UnityEngine;

// Effect "Animate (Analogue)": holds the part's animation at amount percent (bound: the property's place in its range)
public class DynamicAnimate : DynamicBehaviour
{
    public string amount = "100";

    public override Created Apply()
    {
        return Add<Poser>(A => { A.Amount = amount; });
    }

    // Poses every clip of the part's Animation at normalized time T (0..1)
    public static void Pose(Animation Anim, float T)
    {
        if (Anim == null)
        {
            return;
        }
        foreach (AnimationState S in Anim)
        {
            S.speed = 0f;
            S.normalizedTime = T;
        }
    }

    public class Poser : Effect
    {
        public string Amount;

        void Update()
        {
            if (Active())
            {
                Pose(GetComponent<Animation>(), Fraction(Amount));
            }
        }
    }
}
