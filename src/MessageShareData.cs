using UnityEngine;

public class MessageShareData : MonoBehaviour
{
    public CollabConnection.ShareQueueItem ShareData;
    public CollabConnection CollabUI;

    public TextChatSession TextChatUI;
    
    bool mouseOver;

    public bool CloseOnAccept = false;

	/// <summary>
	/// Clicks count only while the pointer is over this entry. A left click accepts the share and a
	/// right click dismisses it unaccepted.
	/// </summary>
	public void Update () 
	{
        if (mouseOver)
        {
            if (Input.GetMouseButtonDown(0))
            {
                AcceptShare();
                // This component's CloseOnAccept removes only this entry. ShareData.CloseOnAccept,
                // in AcceptShare, hides the whole chat window.
                if (CloseOnAccept)
                {
                    TextChatUI.RemoveChatObject(gameObject);
                    TextChatUI.UpdateChatObjects();

                    RemoveThis();
                }
            }
            else if (Input.GetMouseButtonDown(1))
            {
                TextChatUI.RemoveChatObject(gameObject);
                TextChatUI.UpdateChatObjects();

                RemoveThis();
            }
        }
	}


    //This function will allow that the shared data is accepted and handled

    public void OnMouseEnterUI()
    {

        mouseOver = true;

    }

    public void OnMouseExitUI()
    {
        mouseOver = false;
    }


    public void AcceptShare()
    {
        // The handler runs before any removal, so the payload is handled even if the entry is then
        // destroyed.
        ShareData.Handler.HandleShare(ShareData.Payload);

        //If not stay open, remove this UI option
        if (ShareData.CloseOnAccept)
        {
            TextChatUI.gameObject.SetActive(false);
        }

    }

    //This function will remove this UI and the Message that encapsulates it.
    public void RemoveThis()
    {
        Destroy(gameObject);
    }
}
