using UnityEngine;

/// <summary>
/// Forwards contact actions to Collab. SessionID and Collab must be set before a button calls
/// these.
/// </summary>
public class CollabContactUI : MonoBehaviour
{
	public int SessionID;
	public string Name;
	public CollabConnection Collab = null;
	
	
	public CollabContactUI()
	{
	}
	
	public void MessageUser()
	{
		//Ask the main UI thread to message this user
		
		Collab.MessageWith(SessionID);
	}
	
	public void ShareWithUser()
	{
		//Complete some sharing action with this user
		Collab.ShareWith(SessionID);
	}
	
}
