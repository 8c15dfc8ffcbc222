/*
 * Lets a point be dragged along its forward axis. Init copies a target's transform onto the
 * EditorPoint handle. Update starts a drag when a left click's raycast hits an object named
 * ForwardArrow. It then moves the handle from where the drag began, by a tenth of the mouse's
 * screen distance from the click.
 */
using UnityEngine;

public class LineNodeEditor : MonoBehaviour {
    public GameObject EditorPoint;
    public GameObject CurrentPoint;
    public GameObject DefaultPoint;

    enum MovementDir
    {
        None,
        Forward,
        Left,
        Right,
        Up,
        Down,

        Other//For non-arrows
    }

    MovementDir Movement;
    Vector3 InitialPoint;
    Vector3 InitialPosition;
    //Use this for initialization
    void Start () {
        Init(DefaultPoint);
    }
    void Init(GameObject G)
    {
        CurrentPoint = G;
        EditorPoint.transform.position = CurrentPoint.transform.position;
        EditorPoint.transform.rotation = CurrentPoint.transform.rotation;
        EditorPoint.transform.localScale = CurrentPoint.transform.localScale;
        EditorPoint.SetActive(true);
    }

    // Update is called once per frame
    void Update () {
        if(Input.GetMouseButtonDown(0))
        {
            RaycastHit Hit = new RaycastHit();
            Ray R = Camera.main.ScreenPointToRay(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));

            // The ray is tested against all layers, up to 5000 units away.
            if (Physics.Raycast(R, out Hit, 5000))
            {
                Debug.Log("Hit " + Hit.collider.gameObject.name);
                if(Hit.collider.gameObject.name == "ForwardArrow")
                {
                    Movement = MovementDir.Forward;
                    InitialPoint = Input.mousePosition;
                    InitialPosition = EditorPoint.transform.position;
                }
            }
        }
        if (Movement == MovementDir.None)
            return;
        // On release the drag ends, but this frame's move below still runs once more.
        if (!Input.GetMouseButton(0))
        {
            Movement = MovementDir.None;
        }
        // For example, moving the mouse 30 px right and 40 px up gives a Dist of 50, so the handle
        // moves 5 units forward. The distance has no sign, so dragging in any direction moves the
        // handle forward.
        float Dist = (Input.mousePosition - InitialPoint).magnitude;
        if (Movement == MovementDir.Forward)
            EditorPoint.transform.position = InitialPosition + EditorPoint.transform.forward * (Dist / 10.0f);//arbitrary move distance
    }
}
