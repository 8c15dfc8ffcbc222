using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The asset information panel: Values holds the value rows; each PropLinks ties a property
// (Name on object G) to the text T that shows its value.
public class NewUIMode : MonoBehaviour
{
    public class PropLinks
    {
        public string Name;
        public GameObject G;
        public Text T;
    }

    public GameObject Values;
    public List<PropLinks> PropertiesToUpdate = new List<PropLinks>();
}
