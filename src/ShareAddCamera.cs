/*
 * Share handler that copies the main camera's pose to another user as a sub-camera. GetPayload
 * formats position and rotation with the invariant culture as "x,y,z | x,y,z,w" after the
 * ADDCAMERA prefix, and appends "|name" when something is selected. HandleShare splits on '|' and
 * ',' to parse the same layout, turns on the "pip" toolbar option and adds the camera under the
 * named asset when found.
 */
using System.Globalization;
using UnityEngine;

public class ShareAddCamera : MonoBehaviour, IShareHandler
{
    public RoamingCameras roaming;

    public string ShareCommand
    {
        get { return "ADDCAMERA"; }
    }

    public void HandleShare(string Payload)
    {
        IconToolbar.SetOption("pip", true);

        //Take the payload
        string[] mVals = Payload.Split('|');

        // Parsing expects at least two '|' sections holding 3 and 4 comma values; float.Parse
        // allows leading and trailing spaces, so the " | " padding still parses.
        string[] Seglets = mVals[0].Split(',');

        Vector3 Pos = new Vector3(float.Parse(Seglets[0], CultureInfo.InvariantCulture),
            float.Parse(Seglets[1], CultureInfo.InvariantCulture), float.Parse(Seglets[2], CultureInfo.InvariantCulture));

        Seglets = mVals[1].Split(',');

        Quaternion Rot = new Quaternion(float.Parse(Seglets[0], CultureInfo.InvariantCulture), float.Parse(Seglets[1], CultureInfo.InvariantCulture),
            float.Parse(Seglets[2], CultureInfo.InvariantCulture), float.Parse(Seglets[3], CultureInfo.InvariantCulture));

        Debug.Log("Adding Camera from Share Request" + Payload);

        if (mVals.Length > 2)
        {
            //Parse asset target as well
            string assetname = mVals[2];

            Debug.Log("Payload has parent");

            GameObject Parent = VEAssetHierarchy.Find(assetname, null);

            // A missing parent logs a minor error, but the camera is still added, unparented.
            if(Parent == null)
            {
                AlarmManager.AddError("Unable to locate asset: " + assetname, Color.red, true, AlarmDetail.AlarmPriority.ErrorMinor);
                roaming.AddCamera(Pos, Rot, null);
            }
            else
             roaming.AddCamera(Pos, Rot, Parent);
        }
        else
        roaming.AddCamera(Pos, Rot, null);
    }

    public string ActionName(string User)
    {
        return User + " would like to add a sub-camera";
    }

    public string ShareName()
    {
        return "Send Sub-Camera from Main";
    }

    public string GetPayload()
    {
        string p1 = string.Empty;
        string p2 = string.Empty;

        //Add the position and rotation
        Vector3 v = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y,
            Camera.main.transform.position.z);
        Quaternion q = new Quaternion(Camera.main.transform.rotation.x, Camera.main.transform.rotation.y,
            Camera.main.transform.rotation.z, Camera.main.transform.rotation.w);

        // The invariant culture keeps '.' as the decimal point, so the commas stay separators in
        // locales that use ',' for decimals.
        p1 = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", v.x, v.y, v.z);
        p2 = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", q.x, q.y, q.z, q.w);

        GameObject selection = VEMouseUI.Instance.GetSelection();

        string selectionName = string.Empty;

        if (selection != null)
            selectionName = selection.name;

        string Result = "ADDCAMERA^" + p1 + " | " + p2;

        if (selectionName != string.Empty)
            Result += "|" + selectionName;

        return Result;
    }

    public IShareType GetShareType()
    {
        return IShareType.User;
    }

    public bool CloseOnAccept()
    {
        return false;
    }
}
