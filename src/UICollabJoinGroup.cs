/*
 * Button hook that asks the connection to join the group whose ID is set on this component.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICollabJoinGroup : MonoBehaviour {

    public CollabConnection Connection;
    public int GroupID;

    public void JoinGroup() {
        Connection.JoinGroup(GroupID);
    }
}
