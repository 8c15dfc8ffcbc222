/*
 * Turns the Pivot settings into a Pivoter that each frame restores the rotation captured at Apply
 * and, while enabled, turns from it by the current amount, so the angle never builds up.
 */
using UnityEngine;

// Effect "Pivot": turns the part amount degrees about axis from its resting pose while enabled
public class DynamicPivot : DynamicBehaviour
{
    public string amount = "0";
    public string axis = "0,0,1";
    public string invert = "0";

    public override Created Apply()
    {
        return Add<Pivoter>(P => { P.Amount = amount; P.Axis = axis; P.Invert = invert == "1"; P.Rest = gameObject.transform.localRotation; });
    }

    public class Pivoter : Effect
    {
        public string Amount;
        public string Axis;
        public bool Invert;
        public Quaternion Rest;

        void Update()
        {
            // Resetting first makes a bound amount an absolute angle, and leaves the part at rest
            // while disabled.
            transform.localRotation = Rest;
            if (Active())
            {
                float Deg = Number(Amount);
                transform.Rotate(Vector(Axis) * (Invert ? -Deg : Deg));
            }
        }

        void OnDestroy()
        {
            transform.localRotation = Rest;
        }
    }
}
