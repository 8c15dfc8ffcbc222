using UnityEngine;

// Effect "Spin": turns the part about axis at speed rev/min (speed may be bound: "[Prop]")
public class DynamicSpin : DynamicBehaviour
{
    public string speed = "5";
    public string axis = "0,0,1";
    public string invert = "0";

    public override Created Apply()
    {
        return Add<Spinner>(S => { S.Speed = speed; S.Axis = axis; S.Invert = invert == "1"; S.Rest = gameObject.transform.localRotation; });
    }

    public class Spinner : Effect
    {
        public string Speed;
        public string Axis;
        public bool Invert;
        public Quaternion Rest;

        void Update()
        {
            if (!Active())
            {
                return;
            }
            // rev/min to degrees this frame
            float Deg = Number(Speed) * 6f * Time.deltaTime;
            transform.Rotate(Vector(Axis) * (Invert ? -Deg : Deg));
        }

        // Unapply resets the pose but Destroy waits for the end of the frame, after this Update: reset it again
        void OnDestroy()
        {
            transform.localRotation = Rest;
        }
    }
}
