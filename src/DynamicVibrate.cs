/*
 * Apply records the part's rest pose and hands the settings to a Vibrator. Each frame the Vibrator
 * advances a phase and sets the part's pose from its sine: a rotation about Axis, or an offset
 * along it in position mode. OnDestroy puts the recorded pose back.
 */
using UnityEngine;

// Effect "Vibrate (Rotation)": rocks the part amount degrees about axis, speed reps/min capped at maxspeed
public class DynamicVibrate : DynamicBehaviour
{
    public string amount = "5";
    public string speed = "5";
    public string maxspeed = "10";
    public string axis = "0,0,1";

    public override Created Apply()
    {
        return Add<Vibrator>(V => { V.Amount = amount; V.Speed = speed; V.MaxSpeed = maxspeed; V.Axis = axis; V.Rest = gameObject.transform.localRotation; });
    }

    public class Vibrator : Effect
    {
        public string Amount;
        public string Speed;
        public string MaxSpeed;
        public string Axis;
        public Quaternion Rest;
        // Position mode (DynamicVibratePos): shift along axis by amount hundredths of a unit
        public bool Position;
        public Vector3 Home;
        float Phase;

        // Sine of the oscillation this frame, 0 while disabled
        float Swing()
        {
            if (!Active())
            {
                // Zeroing the phase makes the swing restart from the rest pose when the effect
                // becomes active again.
                Phase = 0f;
                return 0f;
            }
            float Reps = Number(Speed);
            float Max = Number(MaxSpeed);
            if (Reps > Max)
            {
                Reps = Max;
            }
            // Reps per minute over 60 gives reps per second, times 2π radians, times the frame
            // time; 5 reps/min advances 0.524 rad per second.
            Phase += Reps / 60f * TwoPi * Time.deltaTime;
            return Mathf.Sin(Phase);
        }

        void Update()
        {
            float S = Swing();
            if (Position)
            {
                // An amount of 5 gives a peak offset of 0.05 units along Axis.
                transform.localPosition = Home + Vector(Axis) * (Number(Amount) * 0.01f * S);
                return;
            }
            // Restarting from Rest keeps the angle absolute instead of adding to the previous
            // frame's turn.
            transform.localRotation = Rest;
            transform.Rotate(Vector(Axis) * (Number(Amount) * S));
        }

        void OnDestroy()
        {
            if (Position)
            {
                transform.localPosition = Home;
            }
            else
            {
                transform.localRotation = Rest;
            }
        }
    }
}
