using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Builds what the model tweak tool's scene holds: the camera rig, an event system, the DataCore carrying the tool
// and its UI templates; InterScene holds what the editor's StartAnimating hands over (asset, server "host:port")
public static class ModelScene
{
    public static ModelTweakClicker Build(string web, int asset)
    {
        InterScene S = InterScene.Get();
        S.FocusAsset = asset;
        S.ServerURL = web;

        // the tool moves the camera and keeps the rig two levels up
        GameObject Rig = new GameObject("Rig"), Arm = new GameObject("Arm"), Cam = new GameObject("Camera");
        Arm.transform.SetParent(Rig.transform, false);
        Cam.transform.SetParent(Arm.transform, false);
        Cam.AddComponent<Camera>();
        Cam.tag = "MainCamera";
        Cam.transform.position = new Vector3(0, 0, -15);
        new GameObject("EventSystem").AddComponent<EventSystem>();

        GameObject Core = DataCore.GetCore();
        EditorScene.Need<InteractionSystem>(Core);
        ModelTweakClicker M = Core.AddComponent<ModelTweakClicker>();
        M.AssetMaterial = new Material();
        M.HolographicMaterial = new Material();

        GameObject Canvas = UI("Canvas", null), Hidden = UI("Templates", null, false);
        M.AssetNameDropdown = UI<Dropdown>("AssetName", Canvas);
        M.AssetNameDropdown.itemText = UI<Text>("Label", M.AssetNameDropdown.gameObject);
        M.AnimationButton = UI<Button>("AnimationButton", Canvas);
        M.DeselectButton = UI("DeselectButton", Canvas);
        // the scene's own controls call the tool's handlers (the rows and cards it builds it wires itself)
        M.DeselectButton.AddComponent<Button>().onClick.AddListener(M.KillFocus);
        M.AssetNameDropdown.onValueChanged.AddListener(M.SetPartAsset);
        M.AnimationButton.onClick.AddListener(M.SwitchPanel);
        M.AssetPanel = UI("AssetPanel", Canvas);
        M.PropertyList = UI("PropertyList", Canvas);
        M.ActionList = UI("ActionList", Canvas);
        M.BPanel_ScriptSelect = UI<Dropdown>("ScriptSelect", Canvas);
        M.BPanel_ScriptSelect.options.Add(new Dropdown.OptionData("Spin"));

        // the effect cards: a card template in the region and the parameter rows it is filled with
        GameObject BRegion = M.BPanel_Region = UI("EffectRegion", Canvas);
        GameObject Card = M.BPanel_Connection = UI("Card", BRegion);
        Card.AddComponent<ScriptOptions>();
        Card.AddComponent<Expandable>().Host = BRegion.AddComponent<ExpandableHost>();
        UI<Text>("Heading", Card);
        UI<Text>("Linktext", Card);
        UI<Button>("DeleteButton", UI("Properties", Card));
        Card.SetActive(false);
        M.BPanel_Input = Fields("Input", Hidden, "Value");
        UI<Button>("Link", M.BPanel_Input);
        M.BPanel_Bool = UI("Bool", Hidden);
        UI("Tick", M.BPanel_Bool, false);
        M.BPanel_Bool.AddComponent<Button>();
        UI<Text>("Title", M.BPanel_Bool);
        M.BPanel_Select = Fields("Select", Hidden);
        M.BPanel_Select.AddComponent<Dropdown>().itemText = UI<Text>("Label", M.BPanel_Select);
        M.BPanel_Vec3 = Fields("Vec3", Hidden, "X", "Y", "Z");
        M.BPanel_Colour = Fields("Colour", Hidden, "R", "G", "B", "A");

        // the property rows, one template per style
        GameObject PropRegion = M.PropAdjust_Region = UI("PropRegion", Canvas);
        M.PropAdjust_Analogue = Row("Analogue", PropRegion, G => UI<Slider>("Slider", G));
        M.PropAdjust_Enum = Row("Enum", PropRegion, G => UI<Dropdown>("Dropdown", G));
        M.PropAdjust_Digital = Row("Digital", PropRegion, G =>
        {
            UI<Text>("ZeroText", G);
            UI<Text>("OneText", G);
            UI<Button>("Zero", G).gameObject.AddComponent<Image>();
            UI<Button>("One", G).gameObject.AddComponent<Image>();
        });
        return M;
    }

    static GameObject UI(string name, GameObject parent, bool active = true)
    {
        GameObject G = new GameObject(name);
        G.AddComponent<RectTransform>();
        if (parent != null)
            G.transform.SetParent(parent.transform, false);
        G.SetActive(active);
        return G;
    }

    static T UI<T>(string name, GameObject parent) where T : Component
    {
        return UI(name, parent).AddComponent<T>();
    }

    static GameObject Fields(string name, GameObject parent, params string[] names)
    {
        GameObject G = UI(name, parent);
        UI<Text>("Title", G);
        foreach (string N in names)
            UI<InputField>(N, G);
        return G;
    }

    // A property row template: titles, bind/add buttons, one control; inactive like the scene's
    static GameObject Row(string name, GameObject region, Action<GameObject> control)
    {
        GameObject G = UI(name, region);
        G.AddComponent<Image>();
        UI<Text>("AssetTitle", G);
        UI<Text>("PropertyTitle", G);
        UI<Button>("DisplayButton", G);
        UI<Button>("AddButton", G);
        control(G);
        G.SetActive(false);
        return G;
    }
}
