using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Nodes;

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

        GameObject Canvas = Node("Canvas"), Hidden = Node("Templates", null, false);
        Canvas.AddComponent<RectTransform>();
        Hidden.AddComponent<RectTransform>();
        M.AssetNameDropdown = Node<Dropdown>("AssetName", Canvas);
        M.AssetNameDropdown.itemText = Node<Text>("Label", M.AssetNameDropdown.gameObject);
        M.AnimationButton = Node<Button>("AnimationButton", Canvas);
        M.DeselectButton = Node("DeselectButton", Canvas);
        // the scene's own controls call the tool's handlers (the rows and cards it builds it wires itself)
        M.DeselectButton.AddComponent<Button>().onClick.AddListener(M.KillFocus);
        M.AssetNameDropdown.onValueChanged.AddListener(M.SetPartAsset);
        M.AnimationButton.onClick.AddListener(M.SwitchPanel);
        Button("Reload", Canvas, "Reload", M.LoadNewAsset);
        M.SaveButton = Button("SaveButton", Canvas, "Save", M.SaveAndClose).gameObject;
        M.CancelButton = Button("CancelButton", Canvas, "Cancel", M.Close).gameObject;
        M.AssetPanel = Node("AssetPanel", Canvas);
        M.PropertyList = Node("PropertyList", Canvas);
        // the effect panel, shown in place of the property rows: its buttons, the script list and the cards' region
        M.ActionList = Node("ActionList", Canvas);
        Button("Done", M.ActionList, "Done", M.FinishedBinding);
        Button("Apply", M.ActionList, "Apply", () => M.ApplyBinding("Apply"));
        M.BPanel_ScriptSelect = Node<Dropdown>("ScriptSelect", M.ActionList);
        M.BPanel_ScriptSelect.options.Add(new Dropdown.OptionData("Spin"));
        Button("Add", M.ActionList, "Add", M.AddNewInstance);

        // the effect cards: a card template in the region and the parameter rows it is filled with
        GameObject BRegion = M.BPanel_Region = Node("EffectRegion", M.ActionList);
        GameObject Card = M.BPanel_Connection = Node("Card", BRegion);
        ScriptOptions Options = Card.AddComponent<ScriptOptions>();
        Options.Tool = M;
        Options.Popup = Node<PopupListMenu>("ConditionPopup", Canvas);
        Node<Text>("Title", Options.Popup.gameObject);
        Options.Popup.gameObject.SetActive(false);
        Card.AddComponent<Expandable>().Host = BRegion.AddComponent<ExpandableHost>();
        Node<Text>("Heading", Card);
        // a click on the card's condition offers its choices
        Node<Text>("Linktext", Card).gameObject.AddComponent<Button>().onClick.AddListener(Options.ChooseCondition);
        Node<Button>("DeleteButton", Node("Properties", Card));
        Card.SetActive(false);
        M.BPanel_Input = Fields("Input", Hidden, "Value");
        Node<Button>("Link", M.BPanel_Input);
        M.BPanel_Bool = Node("Bool", Hidden);
        Node("Tick", M.BPanel_Bool, false);
        M.BPanel_Bool.AddComponent<Button>();
        Node<Text>("Title", M.BPanel_Bool);
        M.BPanel_Select = Fields("Select", Hidden);
        M.BPanel_Select.AddComponent<Dropdown>().itemText = Node<Text>("Label", M.BPanel_Select);
        M.BPanel_Vec3 = Fields("Vec3", Hidden, "X", "Y", "Z");
        M.BPanel_Colour = Fields("Colour", Hidden, "R", "G", "B", "A");

        // the property rows, one template per style
        GameObject PropRegion = M.PropAdjust_Region = Node("PropRegion", M.PropertyList);
        M.PropAdjust_Analogue = Row("Analogue", PropRegion, G => Node<Slider>("Slider", G));
        M.PropAdjust_Enum = Row("Enum", PropRegion, G => Node<Dropdown>("Dropdown", G));
        M.PropAdjust_Digital = Row("Digital", PropRegion, G =>
        {
            Node<Text>("ZeroText", G);
            Node<Text>("OneText", G);
            Node<Button>("Zero", G).gameObject.AddComponent<Image>();
            Node<Button>("One", G).gameObject.AddComponent<Image>();
        });
        return M;
    }

    static GameObject Fields(string name, GameObject parent, params string[] names)
    {
        GameObject G = Node(name, parent);
        Node<Text>("Title", G);
        foreach (string N in names)
            Node<InputField>(N, G);
        return G;
    }

    // A property row template: titles, bind/add buttons, one control; inactive like the scene's
    static GameObject Row(string name, GameObject region, Action<GameObject> control)
    {
        GameObject G = Node(name, region);
        G.AddComponent<Image>();
        Node<Text>("AssetTitle", G);
        Node<Text>("PropertyTitle", G);
        Node<Button>("DisplayButton", G);
        Node<Button>("AddButton", G);
        control(G);
        G.SetActive(false);
        return G;
    }
}
