using UnityEngine;

public class ShareAskBroadcast : MonoBehaviour, IShareHandler
{
    public PopupListMenu PopupList;

    //This is the variable we are going to use when someone click on it.
    int TargetUserID = -1;

    public string ShareCommand
    {
        get { return "ASKBROADCAST"; }
    }

    /// <summary>
    /// Payload is a session ID, and int.Parse throws on anything else. The same message reaches
    /// every client in the group.
    /// </summary>
    public void HandleShare(string Payload)
    {
        
        //Only the user named in the payload starts broadcasting
        if (int.Parse(Payload) == CollabConnection.GetSessionID())
            CollabConnection.Instance.IsBroadcasting = true;
    }

    public string ActionName(string User)
    {
        return User + "is asking for you to broadcast to them";
    }

    public string ShareName()
    {
        return "Ask for a Broadcast from user";
    }

    /// <summary>
    /// This is the function used to set up the popup list
    /// </summary>

    public string GetPayload()
    {
        //This function is going to return a user from a dropdown list

        //Create the popup ListMenu
        PopupList.gameObject.SetActive(true);

        PopupList.Items = CollabConnection.GetUserNameList();
        // Picking an item triggers HandleList, which sends the request.
        PopupList.ClickHandler = new PopupListMenu.HandleClick(HandleList);

        PopupList.PopupAt(-(Screen.width / 2), Screen.height / 2, PopupListMenu.AppearOnSide.right, PopupList.gameObject, "Select User", '\n');

        //Nothing is sent from here; HandleList sends the request once a user is picked
        return null;
    }

    public IShareType GetShareType()
    {
        return IShareType.Broadcast;

    }

    //If this share is anonymous, trust it an return true
    public bool CloseOnAccept()
    {
        return true;
    }



    //This function is called when the List Item has been clicked
    public void HandleList(int i, string code)
    {
        // A result of -1 leaves BroadcasterID as it was, but the request is still sent with -1 as
        // its target.
        TargetUserID = CollabConnection.GetUserIDFromName(code);

        //Set target user id
        if (TargetUserID != -1)
        {
            CollabConnection.Instance.BroadcasterID = TargetUserID;
        }
        // Every group member gets this, and only the one whose session ID matches starts
        // broadcasting.
        CollabConnection.Instance.SendTextMessageToGroup("SHARE^ASKBROADCAST^" + TargetUserID, -1);
    }
}
