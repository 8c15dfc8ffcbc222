using UnityEngine;

public class ShareCreateCube : MonoBehaviour, IShareHandler
{
    public string ShareCommand
    {

        //Payload here is going to be the object name for the final object
        get { return "CreateCube"; }
    }

    /// <summary>
    /// Payload, with trailing white space trimmed, names a new cube placed at 0,10,0, which is then
    /// selected.
    /// </summary>
    public void HandleShare(string Payload)
    {
        //This is going to create a cube  
        //<AddShape Shape="Cube" Name="TestCube12345" Position="0,10,0" />
        
        Payload = Payload.TrimEnd();

        string[] an = new string[3];
        string[] av = new string[3];

        an[0] = "Shape";
        av[0] = "Cube";

        an[1] = "Name";
        av[1] = Payload;

        an[2] = "Position";
        av[2] = "0,10,0";

        // The shape script is assembled before the select script that targets it by the same name.
        ScriptQueue.AssembleScript("addshape", an, av);

        //Select asset afterwards
        an = new string[1];
        av = new string[1];

        an[0] = "Target";
        av[0] = Payload;

        //Create the select asset script
        ScriptQueue.AssembleScript("selectasset", an, av);
    }

    public string ActionName(string User)
    {
        return User + " would like to show you a specific asset";
    }

    public string ShareName()
    {
        return "Create a Cube";
    }

    public string GetPayload()
    {
        return "TestCube123";
    }

    public IShareType GetShareType()
    {
        return IShareType.Asset;

    }

    //If this share is anonymous, trust it an return true
    public bool CloseOnAccept()
    {
        return false;
    }
}
