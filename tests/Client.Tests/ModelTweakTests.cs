/*
 * Tests the model tweak tool. Each test starts a WebApiServer on its own temporary folder, and
 * Build creates the model scene for one asset against that port, then ticks five frames so the
 * hand-over, metadata, saved bindings and geometry load. Tests drive the tool as a user would,
 * through simulated mouse clicks, onClick invokes and UI control values, and read back its
 * PartBindings, Assets, SharedVariables, scene objects and the log. Helpers find property rows and
 * effect cards among the active children of the two regions by their Text children. The model root
 * and the hand-over URL are shared statics, so Build resets frames and Dispose clears the URL.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The model tweak tool (ModelTweakClicker, J73–J91) against the web API stand-in and its seeded asset 1:
// models/1.xml (Pump: 11 Flow analogue, 12 Running digital Off/On; Valve: 21 Opening, 22 State enum
// Shut/Open/Stuck), details/1.xml (root bound to Pump with Flow and Running, Handle to Valve, a spin on Impeller,
// a light-up enabled "[12]") and models/1.obj (root casing "ModelSample", parts "Impeller" and "Handle").
public class ModelTweakTests : IDisposable
{
    /// <summary>
    /// The folder is named with a GUID so each test's seeded files are separate, and Dispose
    /// deletes it.
    /// </summary>
    readonly string Dir = Path.Combine(Path.GetTempPath(), "mtt-" + Guid.NewGuid().ToString("N"));
    readonly WebApiServer Server;
    /// <summary>
    /// The port is kept so that Build and the save tests can form URLs to this server.
    /// </summary>
    readonly int Port;
    /// <summary>
    /// These are set fresh by every Build. The two regions are captured once because tests check
    /// which of them is active.
    /// </summary>
    ModelTweakClicker M;
    GameObject Cam, PropRegion, BRegion;

    public ModelTweakTests()
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Server = new WebApiServer(Dir);
        Port = Server.Start(0);
    }

    public void Dispose()
    {
        Server.Stop();
        Directory.Delete(Dir, true);
        // The hand-over URL lives on the shared InterScene object. It is cleared so the next test
        // does not start with this one's server.
        InterScene.Get().ServerURL = string.Empty;
    }

    // The scene as the host holds it, with the editor's hand-over to asset 1 on the stand-in
    void Build(bool run = true, int asset = 1)
    {
        // Frames are reset before building, so ticks queued by an earlier Build or test do not run
        // into this one. A second Build in one test creates a fresh tool that has to read back
        // what was saved.
        Frame.Reset();
        M = ModelScene.Build("127.0.0.1:" + Port, asset);
        Cam = Camera.main.gameObject;
        PropRegion = M.PropAdjust_Region;
        BRegion = M.BPanel_Region;
        // With run false, the caller can look at the tool before its start-up loading runs, as J73
        // does with the default server name.
        if (run)
            Ticks(5);
    }

    static void Ticks(int n)
    {
        for (int i = 0; i < n; i++)
            Frame.Tick();
    }

    /// <summary>
    /// Parses the text and returns its root element, the form that LoadAssetMetadata and
    /// LoadBehaviours take.
    /// </summary>
    static XmlNode Xml(string s)
    {
        XmlDocument D = new XmlDocument();
        D.LoadXml(s);
        return D.DocumentElement;
    }

    /// <summary>
    /// The model root is a static on ModelTweakClicker. It is read on each use because Reload or a
    /// new Build replaces it.
    /// </summary>
    static GameObject Root => ModelTweakClicker.Model3D;
    // the green of a part's own paint
    static float Paint(GameObject part) => part.GetComponent<Renderer>().material.GetColor("_Paint").g;
    /// <summary>
    /// First throws when no binding has a part of that name, so a missing part fails at the lookup
    /// itself.
    /// </summary>
    ModelTweakClicker.PartBinding Part(string name) => M.PartBindings.First(P => P.ModelPart.name == name);
    /// <summary>
    /// Variables are named asset dot property, such as Pump.Flow, as the assertions below use them.
    /// </summary>
    SharedVariable Var(string name) => M.GetComponents<SharedVariable>().First(V => V.Name == name);

    // click the middle of the screen, where the model root is, then show the effect list
    void Select(bool effects = false)
    {
        Input.SetMousePosition(new Vector3(960, 540, 0));
        // The button is pressed for one frame and released before the next, so the tool sees a
        // single click at that point.
        Input.SetMouseButton(0, true);
        Frame.Tick();
        Input.SetMouseButton(0, false);
        // The effects button is pressed only after the click's frame, so the part is already
        // selected. The final tick lets the panel rebuild.
        if (effects)
            M.AnimationButton.onClick.Invoke();
        Frame.Tick();
    }

    // pick an effect in the (name-sorted) dropdown and add it
    void AddEffect(string name)
    {
        // The names are sorted because the dropdown lists effects sorted by name, so the index
        // here matches the dropdown's.
        List<string> Names = M.Behaviours.Select(B => B.Name).ToList();
        Names.Sort();
        M.BPanel_ScriptSelect.value = Names.IndexOf(name);
        Press("Add");
    }

    /// <summary>
    /// Only active children are kept, so rows or cards the tool has hidden are skipped.
    /// </summary>
    static List<GameObject> Built(GameObject region) =>
        Enumerable.Range(0, region.transform.childCount).Select(i => region.transform.GetChild(i).gameObject).Where(G => G.activeSelf).ToList();

    static string Text(GameObject G, string name) => G.GetComponentsInChildren<Text>().First(T => T.name == name).text;
    static Button Btn(GameObject G, string name) => G.GetComponentsInChildren<Button>().First(B => B.name == name);
    // a button of the tool's own UI
    void Press(string name) => Btn(M.AnimationButton.transform.parent.gameObject, name).onClick.Invoke();
    /// <summary>
    /// PropRow takes the first active row with the title. Card, below, takes the last card with the
    /// heading, so when two share it the one built last is chosen.
    /// </summary>
    GameObject PropRow(string title) => Built(PropRegion).First(G => Text(G, "PropertyTitle") == title);
    GameObject Card(string heading) => Built(BRegion).Last(G => Text(G, "Heading") == heading);
    // a parameter's control row on an effect card
    static GameObject Param(GameObject card, string title) =>
        card.transform.Find("Properties").GetComponentsInChildren<Text>().First(T => T.name == "Title" && T.text == title).transform.parent.gameObject;

    [Fact] // J73
    public void Start_LoadsModelMetadataAndSavedBindingsFromTheHandOver()
    {
        // Built without ticks, so start-up has not yet replaced the default server name.
        Build(false);
        Assert.Equal("http://localhost", M.ServerName);
        Ticks(5);

        // After the hand-over, the name is the http address of this test's server.
        Assert.Equal("http://127.0.0.1:" + Port, M.ServerName);
        Assert.Equal("ModelSample", Root.name);
        Assert.Equal(new[] { "Impeller", "Handle" }, new[] { Root.transform.GetChild(0).name, Root.transform.GetChild(1).name });
        // The Handle's mesh carries the 8 vertices of the seeded geometry.
        Assert.Equal(8, Part("Handle").ModelPart.GetComponent<MeshFilter>().sharedMesh.vertices.Length);
        // The third argument is a number of decimal places of precision, not a tolerance. The same
        // holds for the other float checks in this class.
        Assert.Equal(10f, Root.GetComponent<Renderer>().bounds.size.x, 3);
        Assert.Equal(new[] { "Pump", "Valve" }, M.Assets.Select(A => A.Name));
        Assert.Equal(new[] { 11, 12 }, M.Assets[0].Properties.Select(P => P.ID));
        Assert.Equal(ModelTweakClicker.Asset.Property.StyleOption.enumeration, M.Assets[1].Properties[1].Style);
        ModelTweakClicker.PartBinding PB = Part("ModelSample");
        // Only the root part's binding is flagged First.
        Assert.True(PB.First);
        Assert.Same(M.Assets[0], PB.BoundTo);
        Assert.Equal(new[] { "Pump.Flow", "Pump.Running" }, PB.Properties.Select(V => V.Name));
        // Ids in the saved texts are shown by property name once loaded: the light-up's "[12]"
        // becomes "[Running]" on the Lighter, and the spin refers to Flow.
        Assert.Equal("[Flow]", Part("Impeller").ModelPart.GetComponent<DynamicSpin.Spinner>().Speed);
        Assert.Equal("[Running]", Root.GetComponent<DynamicLightup.Lighter>().Enabled);
    }

    [Fact] // J73: asset 3 has no saved details: its model's (model 2) come
    public void Start_OnAnAssetWithoutSavedDetailsLoadsItsModel()
    {
        // Asset 3 has no details file, so its model's details are used. The focus asset, Bypass
        // Valve, is listed first, then Valve.
        Build(true, 3);
        Assert.Equal("ModelSample", Root.name);
        Assert.Equal(new[] { "Bypass Valve", "Valve" }, M.Assets.Select(A => A.Name));
    }

    [Fact] // J74
    public void Reload_FetchesAndBuildsTheModelAgain()
    {
        Build();
        GameObject First = Root;
        Press("Reload");
        // Four frames are given for the fetch and rebuild.
        Ticks(4);
        Assert.NotSame(First, Root);
        // Unity's == reports a destroyed object as null, while NotSame only shows that a new root
        // exists.
        Assert.True(First == null); // the old model is gone
        Assert.Equal("ModelSample", Root.name);
        Assert.Equal(2, M.Assets.Count);
        // The counts match a first load, three parts and four variables (Flow, Running, Opening,
        // State), so reloading does not duplicate them.
        Assert.Equal(3, M.PartBindings.Count);
        Assert.Equal(4, M.GetComponents<SharedVariable>().Length);
        Assert.Equal(new[] { "Pump.Flow", "Pump.Running" }, Part("ModelSample").Properties.Select(V => V.Name));
    }

    [Fact] // J73: a server name that is not HTTP names a local details file, whose geometry is a local file
    public void Start_FromALocalFileBuildsTheModel()
    {
        string Details = Path.Combine(Dir, "local.xml");
        // The copied details have their geometry path rewritten to the absolute path of the local
        // obj, so both files are read from disk.
        File.WriteAllText(Details, File.ReadAllText(Path.Combine(Dir, "models", "1.xml")).Replace("/models/1.obj", Path.Combine(Dir, "models", "1.obj")));
        Frame.Reset();
        // An empty server name is passed at build. ServerName and BaseID are then set before any
        // tick, so start-up reads from the file.
        M = ModelScene.Build(string.Empty, 1);
        M.ServerName = Details;
        M.BaseID = 1;
        Ticks(2);
        Assert.Equal("ModelSample", Root.name);
        Assert.Equal(new[] { "ModelSample", "Impeller", "Handle" }, M.PartBindings.Select(P => P.ModelPart.name));
    }

    [Fact] // J73: the metadata rules
    public void LoadAssetMetadata_MapsTypesAndPutsTheFocusAssetFirst()
    {
        Frame.Reset();
        // A bare tool on an object with no scene around it, enough to call LoadAssetMetadata
        // directly.
        M = new GameObject("DataCore").AddComponent<ModelTweakClicker>();
        M.BaseID = 5;
        // Asset 7 is listed before asset 5, and between them the properties use the types OTHER,
        // STATE and ENUM.
        XmlNode Meta = Xml(@"<metadata><asset id=""7"" name=""A""><property id=""1"" name=""p"" min=""0"" max=""9"" type=""OTHER""/></asset>
            <asset id=""5"" name=""Z""><property id=""2"" name=""s"" min=""Off"" max=""On"" type=""STATE"" origin=""9""/>
            <property id=""3"" name=""e"" min=""0"" max=""1"" type=""ENUM"" enum=""0=a^1-2=b""/></asset></metadata>");
        M.LoadAssetMetadata(Meta);
        // Z, whose id 5 is the BaseID, is moved to the front ahead of A.
        Assert.Equal(new[] { "Z", "A" }, M.Assets.Select(A => A.Name));
        ModelTweakClicker.Asset.Property P = M.Assets[1].Properties[0], S = M.Assets[0].Properties[0], E = M.Assets[0].Properties[1];
        // OTHER maps to analogue. With no origin attribute, Origin is the asset's own id, 7.
        Assert.Equal((ModelTweakClicker.Asset.Property.StyleOption.analogue, 7), (P.Style, P.Origin));
        // STATE maps to digital, Origin is taken from the origin attribute, and Max keeps the text
        // On.
        Assert.Equal((ModelTweakClicker.Asset.Property.StyleOption.digital, 9, "On"), (S.Style, S.Origin, S.Max));
        // The enum attribute is kept raw, with its range key and ^ separators untouched.
        Assert.Equal((ModelTweakClicker.Asset.Property.StyleOption.enumeration, "0=a^1-2=b"), (E.Style, E.Options));
        M.Assets.Clear();
        // With a BaseID that matches no asset, the front slot is still created but stays empty.
        M.BaseID = 99;
        M.LoadAssetMetadata(Meta);
        Assert.Null(M.Assets[0]); // no asset has the focus id
    }

    [Fact] // J75, J76
    public void ClickingAPartSelectsIt_KillFocusDeselects()
    {
        Build();
        Select(true);
        // Sixty frames let the camera move and the paint change settle.
        Ticks(60);
        Assert.True(M.AssetNameDropdown.gameObject.activeSelf && M.AnimationButton.interactable && M.DeselectButton.activeSelf);
        // Index 0 is the unbound choice, which is why Pump sits at 1.
        Assert.Equal(1, M.AssetNameDropdown.value); // bound to Pump
        // Selecting raises the paint's green to 0.8, and deselecting puts it back to 0.5.
        Assert.Equal(0.8f, Paint(Root), 3);
        Assert.Equal(-12.5f, Cam.transform.position.z, 3); // 2.5 x the part's largest extent (5) in front of it
        M.DeselectButton.GetComponent<Button>().onClick.Invoke();
        Ticks(60);
        Assert.False(M.AssetNameDropdown.gameObject.activeSelf || M.AnimationButton.interactable || M.DeselectButton.activeSelf);
        Assert.True(PropRegion.activeInHierarchy && !BRegion.activeInHierarchy); // the cards are put away with the part
        Assert.Equal(0.5f, Paint(Root), 3);
        // Once the part is deselected, the camera returns to z -15.
        Assert.Equal(-15f, Cam.transform.position.z, 3);
        Assert.False(PropRow("Flow").transform.Find("AddButton").gameObject.activeSelf); // nothing to add to
    }

    [Fact] // J77, J79
    public void AddButtonTogglesAProperty_SetPartAssetBindsThePart()
    {
        Build();
        Select();
        ModelTweakClicker.PartBinding PB = Part("ModelSample");
        Assert.Equal(0.95f, PropRow("Flow").GetComponent<Image>().color.g, 3); // bound rows are tinted
        // The first press adds Valve.Opening to the part's properties, and the second press, a
        // frame later, removes it again.
        Btn(PropRow("Opening"), "AddButton").onClick.Invoke();
        Assert.Contains(Var("Valve.Opening"), PB.Properties);
        Frame.Tick();
        Btn(PropRow("Opening"), "AddButton").onClick.Invoke();
        Assert.DoesNotContain(Var("Valve.Opening"), PB.Properties);

        // Choosing Valve, at index 2, binds the part to it, and the Valve's State is added to the
        // part's properties.
        M.AssetNameDropdown.value = 2;
        Assert.Same(M.Assets[1], PB.BoundTo);
        Assert.Contains(Var("Valve.State"), PB.Properties);
        // Index 0 unbinds the part.
        M.AssetNameDropdown.value = 0;
        Assert.Null(PB.BoundTo);
    }

    [Fact] // J78
    public void PropertyControlsSetTheLiveValues()
    {
        Build();
        // The slider value is written to the live variable as text.
        PropRow("Flow").GetComponentInChildren<Slider>().value = 40;
        Assert.Equal("40", Var("Pump.Flow").Value);
        Dropdown State = PropRow("State").GetComponentInChildren<Dropdown>();
        // Enum options show the name with its key, and picking index 2 stores the key "2".
        Assert.Equal("Stuck (2)", State.options[2].text);
        State.value = 2;
        Assert.Equal("2", Var("Valve.State").Value);
        GameObject Running = PropRow("Running");
        Assert.Equal(("Off", "On"), (Text(Running, "ZeroText"), Text(Running, "OneText")));
        // The One button sets the variable to 1 and dims the Zero button to alpha 0.5.
        Btn(Running, "One").onClick.Invoke();
        Assert.Equal("1", Var("Pump.Running").Value);
        Assert.Equal(0.5f, Btn(Running, "Zero").GetComponent<Image>().color.a, 3);
        Assert.Equal("|0|Off|On", Var("Pump.Running").Format);
    }

    [Fact] // J78: a picked enum option, keyed by a range, shows again when the list is rebuilt
    public void EnumControlKeepsThePickedOptionOnARebuild()
    {
        string Details = Path.Combine(Dir, "models", "1.xml");
        // The seeded enum is rewritten so that Open covers the range 1-4. Picking Open then stores
        // the range text "1-4" rather than a single number.
        File.WriteAllText(Details, File.ReadAllText(Details).Replace("1=Open^2=Stuck", "1-4=Open^5=Stuck"));
        Build();
        PropRow("State").GetComponentInChildren<Dropdown>().value = 1;
        Assert.Equal("1-4", Var("Valve.State").Value);
        // Select rebuilds the rows, and the dropdown has to find the option again from the stored
        // range key.
        Select();
        Assert.Equal(1, PropRow("State").GetComponentInChildren<Dropdown>().value);
    }

    [Fact] // J80, J81, J82
    public void BindPropertyEntersAssignment_ApplyAndDoneLeaveIt_SwitchPanelToggles()
    {
        Build();
        Select();
        // No variable matches these ids, so the call only logs.
        M.BindProperty(1, 99);
        Assert.Contains("No Variable Found", Debug.Logged);
        // the Animation button swaps the shown rows and cards
        Assert.True(BRegion.activeInHierarchy && !PropRegion.activeInHierarchy);
        M.AnimationButton.onClick.Invoke();
        Assert.True(PropRegion.activeInHierarchy && !BRegion.activeInHierarchy);
        // The Flow row's Display button starts assigning that property to the selected part and
        // switches to the cards.
        Btn(PropRow("Flow"), "DisplayButton").onClick.Invoke();
        Assert.Equal("Flow", M.AssigningProp.Name);
        Assert.Same(Part("ModelSample"), M.AssigningPart);
        Assert.True(BRegion.activeInHierarchy && !PropRegion.activeInHierarchy);
        // Apply logs the part's name and returns to the rows.
        Press("Apply");
        Assert.Contains(Debug.Logged, S => S.StartsWith("Applying Binding Apply For Asset ModelSample"));
        Assert.True(PropRegion.activeInHierarchy && !BRegion.activeInHierarchy);
        M.AnimationButton.onClick.Invoke();
        // Done ends the assignment and clears both the property and the part.
        Press("Done");
        Assert.Null(M.AssigningProp);
        Assert.Null(M.AssigningPart);
    }

    [Fact] // J83: the cards and the condition texts "[id]", "[!id]", "[id|v]"
    public void EffectCardsShowTheEnabledConditionAsText()
    {
        Build();
        Select();
        // These are loaded after the seeded light-up. The three new effects have a negated
        // condition, a valued condition and no condition.
        M.LoadBehaviours(Xml(@"<behaviours><DynamicTint enabled=""[!12]""/><DynamicPivot enabled=""[22|2]""/><DynamicSpin/></behaviours>"));
        M.AnimationButton.onClick.Invoke();
        Frame.Tick();
        List<GameObject> Cards = Built(BRegion);
        Assert.Equal(new[] { "Light Up", "Tint", "Pivot", "Spin" }, Cards.Select(C => Text(C, "Heading")));
        // "[12]" reads When On and "[!12]" When Off. "[22|2]" shows value 2 of State, Stuck, and
        // no condition reads Always.
        Assert.Equal(new[] { "When On", "When Off", "When Stuck", "Always" }, Cards.Select(C => Text(C, "Linktext")));
        ScriptOptions Opt = Cards[2].GetComponent<ScriptOptions>();
        // ValueLookup maps State's keys to names, so key 1 reads Open.
        Assert.Equal((22, "Open", "DynamicPivot"), (Opt.TogglePropID, Opt.ValueLookup["1"], Opt.Behaviour.XML));
        Transform Props = Cards[2].transform.Find("Properties");
        Assert.True(Props.gameObject.activeSelf); // expanded
        // The axis is split across three input fields.
        Assert.Equal("0,0,1", string.Join(",", Param(Cards[2], "Axis").GetComponentsInChildren<InputField>().Select(F => F.text)));
        Assert.Empty(Param(Cards[2], "Amount (Degrees)").GetComponentsInChildren<Button>()); // no Link unless assigning
    }

    [Fact] // J84
    public void AddNewInstance_AddsTheChosenEffect_ConditionalOnesTakeTheNextValue()
    {
        Build();
        Select(true);
        ModelTweakClicker.PartBinding PB = Part("ModelSample");
        AddEffect("Spin");
        // An effect with no condition is stored enabled as "1".
        Assert.Equal("1", PB.Behavours.Last().Enabled);
        AddEffect("Spin");
        Assert.Contains("Can't add a new instance of an effect unless it's enabled conditionally!", Debug.Logged);
        // A second copy of an always-on effect is refused with the log above, leaving one Spin.
        Assert.Single(PB.Behavours, B => B.XML == "DynamicSpin");
        // Once property 12 is assigned, new Tints take "[12]" and then "[12|0]", the next value.
        M.BindProperty(1, 12);
        AddEffect("Tint");
        AddEffect("Tint");
        Assert.Equal(new[] { "[12]", "[12|0]" }, PB.Behavours.Where(B => B.XML == "DynamicTint").Select(B => B.Enabled));
    }

    [Fact] // J83, J84: the chosen effect stays chosen when the panel is rebuilt
    public void ARebuiltPanelAddsTheEffectChosenBefore()
    {
        Build();
        Select(true);
        AddEffect("Tint");
        Press("Add");
        // Skip(1) passes over the seeded light-up effect.
        Assert.Equal(new[] { "DynamicTint" }, Part("ModelSample").Behavours.Skip(1).Select(B => B.XML));
    }

    [Fact] // J84: while an analogue property is assigned a new effect's value parameters are bound to it
    public void AnAnalogueAssignmentBindsOnlyTheNewEffectsValues()
    {
        Build();
        Select();
        Btn(PropRow("Flow"), "DisplayButton").onClick.Invoke();
        AddEffect("Spin");
        // The new spin's speed takes "[11]", the assigned Flow, while the axis and the other value
        // keep the defaults 0,0,1 and 0.
        Assert.Equal(new[] { "[11]", "0,0,1", "0" }, Part("ModelSample").Behavours.Last().Properties.Select(P => P.Value));
    }

    [Fact] // J85, J86
    public void EditingAValueAppliesIt_DeleteButtonRemovesTheInstance()
    {
        Build();
        Select(true);
        AddEffect("Spin");
        Frame.Tick();
        Param(Card("Spin"), "Spin Speed (Rev / Min)").GetComponentInChildren<InputField>().text = "60";
        // Ten ticks make the 0.2 s used in the check below, which puts one tick at 0.02 s.
        Ticks(10);
        Assert.Equal(72f, Root.transform.localRotation.eulerAngles.z, 1); // 60 rev/min = 360°/s, 0.2 s
        // Editing only X writes the whole axis back, giving 1,0,1.
        Param(Card("Spin"), "Axis").GetComponentsInChildren<InputField>().First(F => F.name == "X").text = "1";
        Assert.Equal("1,0,1", Part("ModelSample").Behavours.Last().Properties.First(P => P.Node == "axis").Value);
        Btn(Card("Spin"), "DeleteButton").onClick.Invoke();
        Assert.DoesNotContain(Part("ModelSample").Behavours, B => B.XML == "DynamicSpin");
    }

    [Fact] // J87
    public void LinkButtonDrivesASpinFromAnAnalogueProperty()
    {
        Build();
        Select(true);
        AddEffect("Spin");
        M.BindProperty(1, 11);
        Frame.Tick();
        GameObject Speed = Param(Card("Spin"), "Spin Speed (Rev / Min)");
        // Link replaces the speed with the assigned property's "[11]" and locks the field.
        Btn(Speed, "Link").onClick.Invoke();
        Assert.Equal("[11]", Speed.GetComponentInChildren<InputField>().text);
        Assert.False(Speed.GetComponentInChildren<InputField>().interactable);
        Assert.Equal("[Flow]", Root.GetComponent<DynamicSpin.Spinner>().Speed);
        Var("Pump.Flow").Set("30", true);
        Ticks(10);
        float Turned = Root.transform.localRotation.eulerAngles.z;
        Assert.InRange(Turned, 30f, 40f); // 30 rev/min = 180°/s for 0.2 s
        Var("Pump.Flow").Set("0", true);
        Ticks(10);
        // With Flow at 0 the spin stops, so the angle stays where the earlier run left it.
        Assert.Equal(Turned, Root.transform.localRotation.eulerAngles.z, 3);
    }

    [Fact] // J88, and conditions at run time: the light-up card's condition control ("[12]": Running On)
    public void TheCardsConditionMakesItsEffectFollowADigitalProperty()
    {
        Build();
        Select(true);
        GameObject LightUp = Card("Light Up");
        Assert.Equal("When On", Text(LightUp, "Linktext"));
        Btn(LightUp, "Linktext").onClick.Invoke();
        PopupListMenu Popup = LightUp.GetComponent<ScriptOptions>().Popup;
        // Skip(1) passes over the popup's first text. The items are Always, When Off, When On and
        // Inactive, so Item1 picks When Off.
        Assert.Equal(new[] { "Always", "When Off", "When On", "Inactive" }, Popup.GetComponentsInChildren<Text>().Skip(1).Select(T => T.text));
        Popup.transform.Find("Item1").GetComponent<Button>().onClick.Invoke();
        Frame.Tick();
        Assert.Equal("When Off", Text(LightUp, "Linktext"));
        Assert.Equal("[12|0]", Part("ModelSample").Behavours[0].Enabled);
        Assert.Equal("[Running|0]", Root.GetComponent<DynamicLightup.Lighter>().Enabled);
        Var("Pump.Running").Set("0", true);
        Ticks(2);
        // Under "[12|0]", the emission is red while Running is 0 and black once Running is 1.
        Assert.Equal(new Color(1, 0, 0, 1), Root.GetComponent<Renderer>().material.GetColor("_EmissionColor"));
        Var("Pump.Running").Set("1", true);
        Ticks(2);
        Assert.Equal(new Color(0, 0, 0, 1), Root.GetComponent<Renderer>().material.GetColor("_EmissionColor"));

        Btn(LightUp, "Linktext").onClick.Invoke();
        // Item3, Inactive, stores "0" and removes the Lighter component altogether.
        Popup.transform.Find("Item3").GetComponent<Button>().onClick.Invoke();
        Frame.Tick();
        Assert.Equal("0", Part("ModelSample").Behavours[0].Enabled);
        Assert.Null(Root.GetComponent<DynamicLightup.Lighter>());
    }

    [Fact] // J89: each effect does what its name says on its part; Unapply undoes them
    public void ApplyRunsEachEffect_UnapplyUndoesThem()
    {
        Build();
        // The seeded effects are cleared and applied away first, so that only the loaded list acts
        // on the parts.
        foreach (ModelTweakClicker.PartBinding P in M.PartBindings)
            P.Behavours.Clear();
        M.Apply();
        Frame.Tick(); // the seeded effects are gone (their OnDestroy puts poses back at the end of a frame)
        // Animation states are fetched by name from freshly added components, so their normalised
        // time can be read after Apply.
        AnimationState Clip = Root.AddComponent<Animation>()["Open"];
        AnimationState Loop = Part("Impeller").ModelPart.AddComponent<Animation>()["Run"];
        AnimationState Shot = Part("Handle").ModelPart.AddComponent<Animation>()["Pull"];
        M.LoadBehaviours(Xml(@"<behaviours>
            <DynamicTint coloura=""0,0,1,1"" FlashRate=""0""/><DynamicLightup colour=""1,1,0,1"" FlashRate=""0""/>
            <DynamicText text=""Hot"" offset=""0,2,0"" size=""1,1,1"" color=""1,0,0,1""/><DynamicAnimate amount=""50""/>
            <DynamicVibrate amount=""10"" speed=""600"" maxspeed=""600"" axis=""1,0,0"" appliesto=""Impeller""/>
            <DynamicAnimateLoop speed=""100"" maxspeed=""1"" appliesto=""Impeller""/>
            <DynamicPivot amount=""90"" axis=""0,1,0"" invert=""0"" appliesto=""Handle""/><DynamicVisibility appliesto=""Handle""/>
            <DynamicVibratePos amount=""100"" speed=""600"" maxspeed=""600"" axis=""0,1,0"" appliesto=""Handle""/>
            <DynamicAnimateOneShot maxspeed=""1"" appliesto=""Handle""/></behaviours>"));
        Transform Impeller = Part("Impeller").ModelPart.transform, Handle = Part("Handle").ModelPart.transform;
        Vector3 Home = Handle.localPosition;
        M.Apply();
        Frame.Tick();
        Assert.Equal(new Color(0, 0, 1, 1), Root.GetComponent<Renderer>().material.GetColor("_Tint"));
        Assert.Equal(new Color(1, 1, 0, 1), Root.GetComponent<Renderer>().material.GetColor("_EmissionColor"));
        Text Label = Root.GetComponentInChildren<Text>();
        Assert.Equal(("Hot", 1f, 2f), (Label.text, Label.color.r, Label.transform.localPosition.y));
        // An amount of 50 puts Open at half its length.
        Assert.Equal(0.5f, Clip.normalizedTime, 3);
        Assert.InRange(Quaternion.Angle(Impeller.localRotation, Quaternion.identity), 9f, 10f); // 10° x sin(1.26)
        Assert.Equal(0.02f, Loop.normalizedTime, 3);
        // The pivot turns the Handle 90 degrees about y.
        Assert.Equal(90f, Handle.localRotation.eulerAngles.y, 2);
        Assert.False(Handle.GetComponent<Renderer>().enabled);
        Assert.InRange(Handle.localPosition.y - Home.y, 0.9f, 1f);
        Assert.Equal(0.02f, Shot.normalizedTime, 3);

        // Unapply puts back the tint, emission, poses and visibility, and removes the text label.
        M.Unapply();
        Frame.Tick();
        Assert.Equal(new Color(1, 1, 1, 1), Root.GetComponent<Renderer>().material.GetColor("_Tint"));
        Assert.Equal(new Color(0, 0, 0, 1), Root.GetComponent<Renderer>().material.GetColor("_EmissionColor"));
        Assert.Null(Root.GetComponentInChildren<Text>());
        Assert.Equal(Quaternion.identity, Impeller.localRotation);
        Assert.Equal(Quaternion.identity, Handle.localRotation);
        Assert.Equal(Home, Handle.localPosition);
        Assert.True(Handle.GetComponent<Renderer>().enabled);
    }

    [Fact] // J90, J91
    public void SaveAndClosePostsTheConfiguration_AFreshStartReadsItBack()
    {
        Build();
        Select();
        M.AssetNameDropdown.value = 2;
        M.AnimationButton.onClick.Invoke();
        AddEffect("Spin");
        // The post to port 1 fails. The failure is logged, and no scene is loaded.
        M.ServerName = "http://127.0.0.1:1";
        Press("SaveButton");
        Ticks(2);
        Assert.Contains(Debug.Logged, S => S.StartsWith("Failed To Submit Updates: "));
        Assert.Empty(Application.LoadedLevels);
        M.ServerName = "http://127.0.0.1:" + Port;
        Press("SaveButton");
        Ticks(2);
        Assert.Contains("Submitted: Saved model details 1", Debug.Logged);
        // A successful save loads scene "0".
        Assert.Equal(new[] { "0" }, Application.LoadedLevels);

        // A fresh Build reads back what was saved: the part bound to Valve with its two properties
        // added, and the new spin.
        Build();
        ModelTweakClicker.PartBinding PB = Part("ModelSample");
        Assert.Equal("Valve", PB.BoundTo.Name);
        Assert.Equal(new[] { "Pump.Flow", "Pump.Running", "Valve.Opening", "Valve.State" }, PB.Properties.Select(V => V.Name));
        Assert.Equal(new[] { "DynamicLightup:[12]", "DynamicSpin:1" }, PB.Behavours.Select(B => B.XML + ":" + B.Enabled));
        // The Impeller's saved spin keeps "[11]" as its speed.
        Assert.Equal("[11]", Part("Impeller").Behavours[0].Properties.First(P => P.Node == "speed").Value);
        Press("CancelButton");
        Assert.Equal(new[] { "0" }, Application.LoadedLevels);
    }

    [Fact] // J90: a text with a quote and an ampersand is saved and read back
    public void SavedTextWithQuoteAndAmpersandReadsBack()
    {
        Build();
        Select(true);
        AddEffect("Add Text");
        Frame.Tick();
        // The quote and the ampersand have to survive XML escaping on save and parsing on load.
        Param(Card("Add Text"), "Text").GetComponentInChildren<InputField>().text = "Say \"hi\" & go";
        Press("SaveButton");
        Ticks(2);
        Build();
        Assert.Equal("Say \"hi\" & go", Part("ModelSample").Behavours.Last().Properties.First(P => P.Node == "text").Value);
    }

    [Fact] // J73: a geometry file in the ';'-commented ASCII FBX form
    public void Start_BuildsAnFbxModelTree()
    {
        // In this FBX, Body is the root, connected to 0, and Lid and Arm are its children. The Box
        // geometry is connected to Body and the Arm geometry to Arm.
        File.WriteAllText(Path.Combine(Dir, "models", "1.obj"), @"; FBX 7.3.0 project file
Objects:  {
    Geometry: 10, ""Geometry::Box"", ""Mesh"" {
        Vertices: *12 {
            a: 0,0,0,1,0,0,1,1,0,0,1,0
        }
        PolygonVertexIndex: *4 {
            a: 0,1,2,-4
        }
    }
    Model: 20, ""Model::Body"", ""Mesh"" {
    }
    Model: 30, ""Model::Lid"", ""Mesh"" {
        Properties70:  {
            P: ""Lcl Translation"", ""Lcl Translation"", """", ""A"",0,2,0
        }
    }
    Geometry: 11, ""Geometry::Arm"", ""Mesh"" {
        Vertices: *9 {
            a: 0,0,0,1,0,0,0,1,0
        }
        PolygonVertexIndex: *3 {
            a: 0,1,-3
        }
    }
    Model: 40, ""Model::Arm"", ""Mesh"" {
        Properties70:  {
            P: ""Lcl Translation"", ""Lcl Translation"", """", ""A"",1,0,0
        }
    }
}
Connections:  {
    ;Model::Body, Model::RootNode
    C: ""OO"",20,0
    C: ""OO"",30,20
    C: ""OO"",10,20
    C: ""OO"",40,20
    C: ""OO"",11,40
}");
        Build();
        GameObject G = Root;
        Assert.Equal("Body", G.name);
        // In FBX, a negative index ends a polygon and stands for -i-1, so -4 is index 3. The quad
        // 0,1,2,3 is split into the triangles 0,1,2 and 0,2,3.
        Assert.Equal(new[] { 0, 1, 2, 0, 2, 3 }, G.GetComponent<MeshFilter>().sharedMesh.GetTriangles(0));
        Transform Lid = G.transform.GetChild(0);
        Assert.Equal(("Lid", new Vector3(0, 2, 0)), (Lid.name, Lid.localPosition));
        // No geometry is connected to Lid, so it gets no MeshFilter.
        Assert.Null(Lid.GetComponent<MeshFilter>());

        // a click on the arm's triangle (at 8, -2 once scaled) paints the arm alone
        Input.SetMousePosition(new Vector3(1459, 415, 0));
        Input.SetMouseButton(0, true);
        Frame.Tick();
        Input.SetMouseButton(0, false);
        Ticks(60);
        // Only the Arm's paint rises to 0.8, and the Body root stays at 0.5.
        Assert.Equal(0.8f, Paint(G.transform.Find("Arm").gameObject), 3);
        Assert.Equal(0.5f, Paint(G), 3);
    }
}
