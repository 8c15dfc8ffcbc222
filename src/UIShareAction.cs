/*
 * Button hook that sends the assigned share handler through the connection and then closes all
 * tabs, in that order.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIShareAction : MonoBehaviour {

    public IShareHandler Handle;
    public CollabConnection Connection;

    public void Share () {
        Connection.SendShare(Handle);
        Connection.CloseAllTabs();
    }

}
