using UnityEngine;

// Older home of the web server host; only ConnectionEditor's uncalled SaveConnection reads it.
public class ARCCCollaboration : MonoBehaviour
{
	public string WebServerURL;
}
