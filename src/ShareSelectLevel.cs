using UnityEngine;

/// <summary>
/// Broadcast share that passes the payload as a level name to LevelUI.SoloLevel on each receiver;
/// the sender's payload is "0".
/// </summary>
public class ShareSelectLevel : MonoBehaviour, IShareHandler
{
    public LevelUI Levels;

    public string ShareCommand
    {
        get { return "SELECTLEVEL"; }
    }

    public void HandleShare(string Payload)
    {
        Levels.SoloLevel(Payload);
    }

    public string ActionName(string User)
    {
        return User + " would like to share a level select";
    }

    public string ShareName()
    {
        return "Select Level";
    }

    public string GetPayload()
    {
        return "0";
    }

    public IShareType GetShareType()
    {
        return IShareType.Broadcast;
    }

    public bool CloseOnAccept()
    {
        return false;
    }
}
