using UnityEngine;

public class ShareAddPin : MonoBehaviour, IShareHandler
{

    public PinnedUI PUI;

    public string ShareCommand
    {
        get { return "ADDPIN"; }
    }

    /// <summary>
    /// Payload "assetID,propertyname" becomes "assetID.propertyname". Any further comma-separated
    /// parts are ignored.
    /// </summary>
    public void HandleShare(string Payload)
    {
        //Payload is a comma seperated format of assetID, propertyname
        string[] pieces = Payload.Split(',');

        if (pieces.Length > 1)
        {
            //Generate this variables full name
            string FullName = pieces[0] + "." + pieces[1];

            //Lookup variable
            SharedVariable SV = InteractionSystem.GetProp(FullName) as SharedVariable;
           
            // SV is null when the property is missing or isn't a SharedVariable, and it is passed
            // on either way.
            PUI.AddTag(SV);
        }
        else
            Debug.LogError("Error: Pin Format is incorrect");
    }

    public string ActionName(string User)
    {
        return User + "wants to send you a new Pin";
    }

    public string ShareName()
    {
        return "Ask for a Broadcast from user";
    }

    public string GetPayload()
    {
        // Only the command, with an empty payload.
        return "ADDPIN^";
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
}
