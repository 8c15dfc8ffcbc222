using UnityEngine;

// Effect "Vibrate (Position)": shakes the part along axis by amount hundredths of a unit, speed reps/min capped at maxspeed
public class DynamicVibratePos : DynamicBehaviour
{
    public string amount = "5";
    public string speed = "5";
    public string maxspeed = "10";
    public string axis = "0,0,1";

    public override Created Apply()
    {
        return Add<DynamicVibrate.Vibrator>(V => { V.Amount = amount; V.Speed = speed; V.MaxSpeed = maxspeed; V.Axis = axis; V.Position = true; V.Home = gameObject.transform.localPosition; });
    }
}
