using UnityEngine;

/// <summary>
/// Broadcast share that passes the payload as a level name to LevelUI.MuteLevel on each receiver;
/// the sender's payload is "0".
/// </summary>
public class ShareLevels : MonoBehaviour, IShareHandler
{
    public LevelUI Levels;

    public string ShareCommand
    {
        get { return "TOGGLELEVEL"; }
    }

    public void HandleShare(string Payload)
    {
        Levels.MuteLevel(Payload);
    }

    public string ActionName(string User)
    {
        return User + " would like to share a level toggle";
    }

    public string ShareName()
    {
        return "Toggle Level";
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
