/*
 * Small components that drive a tutorial Scenario: BeginTutorial enables and initializes it, while
 * CheckRaycast, KeyPressCheck and RotateCheck each watch one condition in Update and report their
 * ActionComplete string through Scenario.ActionComplete before stopping. EnableMonitor only logs
 * when its object is enabled or disabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BeginTutorial:MonoBehaviour
{
    public Scenario Tut;

    public void Begin()
    {
        // The Scenario component is enabled first, if needed, and then initialized.
        if(Tut.enabled == false)
        {
            Tut.enabled = true;
        }
        Tut.Initialize();
    }
}

public class EnableMonitor:MonoBehaviour
{
    public void OnEnable()
    {
        Debug.Log(gameObject.name + " has been enabled");
    }

    public void OnDisable()
    {
        Debug.Log(gameObject.name + " has been disabled");
    }
}

public class CheckRaycast:MonoBehaviour
{
    public string ActionComplete;
    public GameObject Origin;
    public int Layer;
    Ray ray;

    MeshCollider MC;

    /// <summary>
    /// Layer is overwritten with this object's own layer, and a MeshCollider is added so a ray can
    /// hit its mesh.
    /// </summary>
    private void Start()
    {
        Layer = gameObject.layer;
        MC = gameObject.AddComponent<MeshCollider>();
    }

    private void Update()
    {
        ray.origin = Origin.transform.position;
        ray.direction = Origin.transform.forward;

        // The mask 1 << Layer limits hits to that layer, for example layer 8 gives 256; any
        // collider on that layer counts. The ray runs from Origin along its forward axis.
        if (Physics.Raycast(ray, Mathf.Infinity, 1 << Layer))
        {
            if (Scenario.Instance != null)
            {
                Scenario.ActionComplete(ActionComplete);
            }
            // Removing the collider and this component makes the check fire once.
            Destroy(MC);
            Destroy(this);
        }
    }
}

public class KeyPressCheck:MonoBehaviour
{
    public enum KeyPressType
    {
        OnPress,
        OnRelease,
        Hold
    };

    public List<KeyCode> WaitForKey;
    public string ActionComplete;

    public KeyPressType CheckType;
    /// <summary>
    /// A countdown in seconds, shared by every listed key and never reset on release, so separate
    /// holds add up and two held keys subtract deltaTime twice per frame.
    /// </summary>
    public float Hold = 1.0f;

    private void Update()
    {
        // Every listed key is checked in the same frame until one completes the action.
        foreach(KeyCode K in WaitForKey)
        {
            switch(CheckType)
            {
                case KeyPressType.OnPress:
                    if(Input.GetKeyDown(K))
                    {
                        if(Scenario.Instance != null)
                        {
                            Scenario.ActionComplete(ActionComplete);
                        }
                        // Disabling stops Update, so the action is reported once.
                        enabled = false;
                        return;
                    }
                    break;
                case KeyPressType.OnRelease:
                    if(Input.GetKeyUp(K))
                    {
                        if(Scenario.Instance != null)
                        {
                            Scenario.ActionComplete(ActionComplete);
                        }
                        enabled = false;
                        return;
                    }
                    break;
                case KeyPressType.Hold:
                    if(Input.GetKey(K))
                    {
                        Hold -= Time.deltaTime;
                        if(Hold <= 0.0f)
                        {
                            if(Scenario.Instance != null)
                            {
                                Scenario.ActionComplete(ActionComplete);
                            }
                            enabled = false;
                            return;
                        }
                    }
                    break;
            }
        }
    }
}

public class RotateCheck:MonoBehaviour
{
    public float MaxRotate;
    public float CurrentRotation;
    public Quaternion BeginRotation;
    public string ActionComplete;
    public GameObject RotateObject;

    private void Update()
    {
        // Quaternion.Angle gives the angle in degrees between the start and current rotation; with
        // MaxRotate 90 the object must turn more than 90 degrees.
        CurrentRotation = Quaternion.Angle(BeginRotation, RotateObject.transform.rotation);
        if(CurrentRotation > MaxRotate)
        {
            Scenario.ActionComplete(ActionComplete);
            enabled = false;
        }
    }
}
