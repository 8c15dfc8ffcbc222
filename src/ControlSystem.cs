// Keyboard routing between hot-keys and UI input.
public class ControlSystem
{
	// True while a UI input has the keyboard. The UI here never takes keyboard focus, so hot-keys always apply.
	public static bool IsUIElementActive()
	{
		return false;
	}
}
