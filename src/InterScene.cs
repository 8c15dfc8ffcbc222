// Hand-over data between scenes (lives for the whole run, like a DontDestroyOnLoad object).
public class InterScene
{
    static InterScene Current;

    public int FocusAsset;
    public int AssetNumber;
    public string ServerURL = string.Empty;
    public string Username = string.Empty;
    public string Password = string.Empty;

    public static InterScene Get()
    {
        if (Current == null)
            Current = new InterScene();
        return Current;
    }
}
