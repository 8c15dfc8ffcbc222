using UnityEngine;

// Alarms raised by the client; an error is reported with its priority.
public class AlarmManager
{
    public static void AddError(string msg, Color c, bool b, AlarmDetail.AlarmPriority p)
    {
        Debug.LogError("Alarm (" + p + "): " + msg);
    }
}
