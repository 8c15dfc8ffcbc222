using UnityEngine;
using UnityEngine.EventSystems;

// Main mouse/selection UI on the main camera: a left click selects the asset under the mouse
// and opens its information window; a click on UI is left to the UI.
public class VEMouseUI : MonoBehaviour
{
    public static VEMouseUI Instance;

    // While editing, a click selects without opening the window first
    public static bool DisableSelection;

    public GameObject InfoPanel;    //The asset information window

    GameObject Selection;
    GameObject SelectedUI;
    bool ControlsShown = true;

    void OnEnable()
    {
        Instance = this;
    }

    void Update()
    {
        if ((!ControlsShown && !DisableSelection) || !Input.GetMouseButtonDown(0) || Camera.main == null || EventSystem.current.IsPointerOverGameObject())
            return;
        // While editing (controls hidden) a click still selects, but Shift+click is the editor's group toggle
        if (DisableSelection && (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)))
            return;
        RaycastHit Hit;
        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out Hit))
            Select(Hit.collider.gameObject, "Values", !DisableSelection);
        else
            Select(null, string.Empty, false);
    }

    public GameObject GetSelection()
    {
        return Selection;
    }

    // The open information window, or null
    public static GameObject GetSelectedUI()
    {
        if (Instance == null || Instance.SelectedUI == null || !Instance.SelectedUI.activeSelf)
            return null;
        return Instance.SelectedUI;
    }

    // Selects g; with open the window is shown on the given panel
    public void Select(GameObject g, string panel, bool open)
    {
        Selection = g;
        if (g == null)
        {
            CloseUI();
            return;
        }
        if (open && InfoPanel != null)
        {
            InfoPanel.SetActive(true);
            SelectedUI = InfoPanel;
            InfoPanel.GetComponent<NewUIMode>().Show(g);
            Transform Tab = InfoPanel.transform.Find(panel);
            if (Tab != null)
                Tab.gameObject.SetActive(true);
        }
    }

    // Closes the information window
    void CloseUI()
    {
        if (SelectedUI != null)
            SelectedUI.SetActive(false);
        SelectedUI = null;
    }

    // Starts an interaction with g; null ends the current one
    public static void Interact(GameObject g)
    {
        if (Instance != null)
            Instance.Select(g, "Values", g != null);
    }

    public void HideControls()
    {
        ControlsShown = false;
    }

    public void ShowControls()
    {
        ControlsShown = true;
    }
}
