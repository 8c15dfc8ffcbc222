using UnityEngine;

public class ShareRunScript : MonoBehaviour, IShareHandler
{
	public string ShareCommand
	{
		get{ return "RUNSCRIPT"; }
	}
	
	/// <summary>
	/// Payload is queued as script text unchanged.
	/// </summary>
	public void HandleShare(string Payload) 
	{
		ScriptQueue.AddScript(Payload);
	}
	
	public string ActionName(string User)
    {
        return User + " is sending you a script: ";
    }
	
	public string ShareName()
	{
		return "Run Script Request";
	}
	
	public string GetPayload()
	{
		//This payload should be all running scripttags
		return ScriptQueue.ProcessAll(true);
	}

    public IShareType GetShareType()
    {
        return IShareType.Broadcast;

    }

    //If this share is anonymous, trust it an return true
    public bool CloseOnAccept()
    {
        return false;
    }
}
