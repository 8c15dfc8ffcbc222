// One alarm; its priority is all the client names.
public class AlarmDetail
{
    public enum AlarmPriority { ErrorMinor }
}
