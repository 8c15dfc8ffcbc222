using UnityEngine;

// Login hand-off: the editor sends a user who is not an editor here.
public class Administration
{
	public static bool EditLogin; // the login was asked for to edit assets

	// There is no login dialog in this client; the request is logged for the user.
	public static void Login()
	{
		Debug.Log("Please log in.");
	}
}
