/*
 * Tests the environment scene build. Each test starts a WebApiServer over its own temporary data
 * folder and builds the environment scene against the port it returns. The scene advances only as
 * frames tick, so assets appear as children of the environment object after Build's thirty ticks.
 * Some tests first write extra asset, model, details or relations XML into the server, then check
 * poses, components, log lines and links. Optimise runs the optimised pass on assets that are
 * already built, so it always follows Build.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The environment builders, started against the web API stand-in and its seeded assets
// (1 "Pump": detailed location, model 1, a saved binding with its part "Handle" bound to 2; 2 "Valve": plain location,
// model 2; 3 "Bypass Valve": model 2 with no saved details, tagged as the Valve).
public class EnvBuildTests : IDisposable
{
    /// <summary>
    /// The folder is named with a fresh GUID so no two test instances share seeded files; Dispose
    /// deletes it recursively.
    /// </summary>
    readonly string Data = Path.Combine(Path.GetTempPath(), "envbuild-" + Guid.NewGuid().ToString("N"));
    readonly WebApiServer Server;
    readonly GameObject Env;

    public EnvBuildTests()
    {
        // Frame.Reset clears frame state left by an earlier test before this scene is built, and
        // the invariant culture keeps number parsing during setup independent of the machine.
        Frame.Reset();
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Server = new WebApiServer(Data);
        // Start(0) returns the port the server took, and the builder is pointed at that loopback
        // address. Only the built scene's Environment object is kept, because every asset lookup
        // goes through its direct children.
        Env = EnvironmentScene.Build("127.0.0.1:" + Server.Start(0)).Environment;
    }

    public void Dispose()
    {
        // The culture is set back because the J94 theory may have switched the thread to a
        // comma-decimal one. The server is stopped before its data folder is removed.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Server.Stop();
        Directory.Delete(Data, true);
    }

    /// <summary>
    /// The build moves forward only when frames tick. The tests take thirty frames as enough for
    /// every seeded asset to be fetched and placed, and an assertion made earlier could see a
    /// partly built environment.
    /// </summary>
    static void Build()
    {
        for (int i = 0; i < 30; i++)
            Frame.Tick();
    }

    /// <summary>
    /// Starts the optimised pass and gives it four frames. It works on assets that are already
    /// built, so every test that calls it calls Build first.
    /// </summary>
    static void Optimise()
    {
        EnvironmentScene.Optimise();
        for (int i = 0; i < 4; i++)
            Frame.Tick();
    }

    GameObject Asset(string Name)
    {
        // Only direct children of the environment are searched. Single throws when no child or
        // more than one child has the name, so a missing or duplicated asset fails the test
        // instead of one being picked.
        return Env.transform.Cast<Transform>().Single(T => T.name == Name).gameObject;
    }

    static void Near(Vector3 Expected, Vector3 Actual)
    {
        // Vectors are compared by a distance under 0.001 rather than exact equality, because
        // parsed and transformed floats carry rounding. The message prints both vectors for a
        // failing run.
        Assert.True((Expected - Actual).magnitude < 1e-3f, "expected " + Expected + " got " + Actual);
    }

    [Theory]
    [InlineData("")]
    [InlineData("de-DE")] // a comma-decimal culture reads the same poses
    public void J94_BuildPlacesEachAssetAtItsParsedPose(string Culture)
    {
        // An empty culture name gives the invariant culture. The culture is set before Build so
        // that pose parsing runs under it.
        CultureInfo.CurrentCulture = new CultureInfo(Culture);
        Build();
        // There are three seeded assets, each built as one direct child.
        Assert.Equal(3, Env.transform.childCount);
        Transform Pump = Asset("Pump").transform;
        Near(new Vector3(2, 0, 3), Pump.localPosition);
        Near(new Vector3(1, 2, 1), Pump.localScale);
        // The rotation is compared by angle with a 0.1 degree tolerance, so a quaternion and its
        // negation, which are the same turn, both pass.
        Assert.True(Quaternion.Angle(Quaternion.Euler(0, 90, 0), Pump.localRotation) < 0.1f);
        Transform Valve = Asset("Valve").transform;
        // "123.456789,-12.34567": each value cut to five characters, z = 0
        Near(new Vector3(123.4f, -12.3f, 0), Valve.localPosition);
        // A plain two-value location leaves the identity rotation and unit scale.
        Assert.Equal(Quaternion.identity, Valve.localRotation);
        Assert.Equal(Vector3.one, Valve.localScale);
    }

    [Fact]
    public void J94_InvalidLocationGoesToOrigin_NoModelOrBadLocationIsDropped_UnbuiltBindingWarns()
    {
        // Model 9 has geometry and no binding, so assets using it are built with no bound details.
        Server.Write("models/9.xml", "<modeldetails><model><geometry>/models/1.obj</geometry></model></modeldetails>");
        // Model 8 names the geometry none.obj, which is not among the seeded files, and binds its
        // root to asset 5.
        Server.Write("models/8.xml", "<modeldetails><model><geometry>/models/none.obj</geometry></model><binding><identity path=\"\" boundasset=\"5\"></identity></binding></modeldetails>");
        // A location made of the single number 7 is logged as invalid, and the asset is then
        // placed at the origin.
        Server.Write("assets/6.xml", "<asset><id>6</id><name>Odd</name><properties><property type=\"LOCATION\">7</property><property type=\"MODEL\"><modelid>9</modelid></property></properties></asset>");
        // A second value that is not a number makes the whole location unreadable. This asset is
        // dropped rather than moved to the origin.
        Server.Write("assets/7.xml", "<asset><id>7</id><name>Bad</name><properties><property type=\"LOCATION\">8.5,oops</property><property type=\"MODEL\"><modelid>9</modelid></property></properties></asset>");
        // This asset has no MODEL property, so nothing is built for Bare.
        Server.Write("assets/4.xml", "<asset><id>4</id><name>Bare</name><properties><property type=\"LOCATION\">1,2</property></properties></asset>");
        Server.Write("assets/5.xml", "<asset><id>5</id><name>Ghost</name><properties><property type=\"LOCATION\">1,2</property><property type=\"MODEL\"><modelid>8</modelid></property></properties></asset>");
        Build();

        Assert.Contains("Invalid Location 7", Debug.Logged);
        Near(Vector3.zero, Asset("Odd").transform.localPosition);
        Assert.DoesNotContain(Env.transform.Cast<Transform>(), T => T.name == "Bare" || T.name == "Ghost" || T.name == "Bad");
        // Ghost's binding points at an object that was never built, and that case is logged.
        Assert.Contains("Bound Object Unavailable", Debug.Logged);
    }

    [Fact]
    public void J95_BindingGivesIdentityAndLiveVariables()
    {
        Build();
        GameObject Pump = Asset("Pump");
        Identity Id = Pump.GetComponent<Identity>();
        // The root binding gives the Pump an Identity with its own asset id and name, not marked
        // as secondary.
        Assert.Equal(1, Id.ARDIID);
        Assert.Equal("Pump", Id.Name);
        Assert.False(Id.Secondary);
        Assert.Equal("1", Pump.GetComponent<ShowDashboard>().ItemID);
        Assert.Equal("Focus", Pump.GetComponent<FocusOn>().Name);
        // Every SharedVariable is looked up through the single DynamicServerSource on the data
        // core. The address strings checked below are the ones it returns.
        DynamicServerSource DSS = DataCore.GetCore().GetComponent<DynamicServerSource>();
        SharedVariable Flow = Pump.GetComponents<SharedVariable>().Single(V => V.Name == "Flow");
        // The value 42 is read from the seeded data during the build.
        Assert.Equal("42", Flow.Value);
        Assert.Equal("1:11:flow", DSS.GetAddressForProperty(Flow));
        Assert.False(Pump.GetComponents<SharedVariable>().Single(V => V.Name == "Running").Animatable);
        Assert.Equal("Visualisation", Pump.tag);
        // the part path of the binding ("Impeller") gets its own copy of the property
        Assert.Equal("1:11:flow", DSS.GetAddressForProperty(Pump.transform.Find("Impeller").GetComponent<SharedVariable>()));
        // the part bound to another asset ("Handle" to Valve) gets that asset's Identity and variables, linked both ways
        GameObject Handle = Pump.transform.Find("Handle").gameObject;
        Identity HId = Handle.GetComponent<Identity>();
        // Secondary is true because this Identity is the part's copy of another asset's Identity,
        // not the Pump's own.
        Assert.Equal((2, "Valve", true), (HId.ARDIID, HId.Name, HId.Secondary));
        Assert.Contains(Handle.GetComponents<RelatedTo>(), R => R.Relationship == "Location" && R.Target == Pump && !R.Forwards);
        // The two RelatedTo links differ only in direction: Forwards is false on the part pointing
        // back at the Pump and true on the Pump pointing at the part.
        Assert.Contains(Pump.GetComponents<RelatedTo>(), R => R.Relationship == "Location" && R.Target == Handle && R.Forwards);
        // This is the same address as the Valve's own Opening checked below, so the part and the
        // Valve read one source value.
        Assert.Equal("7:21:opening", DSS.GetAddressForProperty(Handle.GetComponents<SharedVariable>().Single(V => V.Name == "Opening")));

        // Valve's binding names no properties: all of the asset's come through, registered with the interaction system
        GameObject Valve = Asset("Valve");
        SharedVariable Opening = Valve.GetComponents<SharedVariable>().Single(V => V.Name == "Opening");
        Assert.Equal("15", Opening.Value);
        Assert.Equal("7:21:opening", DSS.GetAddressForProperty(Opening));
        Assert.Contains(Opening, DataCore.GetCore().GetComponent<InteractionSystem>().Properties);
        Assert.Equal(8, Valve.layer);
        // the details of asset 3 are its model's, with no binding of asset 2's
        Identity Twin = Asset("Bypass Valve").GetComponent<Identity>();
        // Asset 3 keeps its own id and is not secondary, even though its details come from model
        // 2.
        Assert.Equal((3, false), (Twin.ARDIID, Twin.Secondary));
    }

    [Fact]
    public void J95_AnEmptyBoundValueGivesAnEmptyVariable()
    {
        Server.Write("assets/4.xml", "<asset><id>4</id><name>Gauge</name><properties><property type=\"LOCATION\">1,2</property><property type=\"MODEL\"><modelid>2</modelid></property><property type=\"MEASUREMENT\" id=\"21\" format=\"0\" min=\"0\" max=\"100\"></property></properties></asset>");
        Server.Write("details/4.xml", "<binding><property path=\"\" boundasset=\"4\" boundproperty=\"21\"/></binding>");
        Build();
        // The variable takes the model's property name Opening, and its value stays the empty
        // string rather than a default number.
        Assert.Equal("", Asset("Gauge").GetComponents<SharedVariable>().Single(V => V.Name == "Opening").Value);
    }

    [Fact]
    public void J96_ContainingIdentityIsTheOutermost()
    {
        // The chain A, B, C is built by hand, with Identities on A and B, to show that the search
        // walks up past the nearer B to A.
        GameObject A = new GameObject("A"), B = new GameObject("B"), C = new GameObject("C");
        B.transform.SetParent(A.transform);
        C.transform.SetParent(B.transform);
        Identity Outer = A.AddComponent<Identity>();
        B.AddComponent<Identity>();
        Assert.Same(Outer, TrainingEnvBuild.GetContainingObjectIdentity(C));
        Assert.Same(Outer, TrainingEnvBuild.GetContainingObjectIdentity(B));
        Assert.Same(Outer, TrainingEnvBuild.GetContainingObjectIdentity(A));
        // An object with no Identity on itself or on any parent gives null.
        Assert.Null(TrainingEnvBuild.GetContainingObjectIdentity(new GameObject("D")));
    }

    [Fact]
    public void J97_OneBoxColliderPerAssetCoversItsMeshes()
    {
        Build();
        // The Valve is checked before Optimise to show that the box it gets later comes from the
        // optimised pass.
        Assert.Null(Asset("Valve").GetComponent<Collider>()); // the build boxes only the Pump: the Valve's box is the optimised pass's
        Optimise();
        foreach (string Name in new[] { "Pump", "Valve" })
        {
            // Cast throws if any collider is not a BoxCollider, and Single requires exactly one. A
            // leftover mesh collider or a second box therefore fails the test.
            BoxCollider Box = Asset(Name).GetComponents<Collider>().Cast<BoxCollider>().Single();
            // casing -1..1 with the impeller in front (z -1.4) and the handle on top (y 1.8)
            Near(new Vector3(0, 0.4f, -0.2f), Box.center);
            // The size is each axis's span: x from -1 to 1 is 2, y from -1 to 1.8 is 2.8, and z
            // from -1.4 to 1 is 2.4. The centre checked above is the midpoints 0, 0.4 and -0.2.
            Near(new Vector3(2, 2.8f, 2.4f), Box.size);
        }
    }

    [Fact]
    public void J97_ARotatedAssetsBoxIsInItsOwnAxes()
    {
        // The location adds a unit scale and the quaternion (0, 0.7071068, 0, 0.7071068), a 90
        // degree turn about y.
        Server.Write("assets/3.xml", "<asset><id>3</id><name>Bypass Valve</name><properties><property type=\"LOCATION\">6,0,3|1,1,1|0,0.7071068,0,0.7071068</property><property type=\"MODEL\"><modelid>2</modelid></property></properties></asset>");
        Build();
        Optimise();
        BoxCollider Box = Asset("Bypass Valve").GetComponent<BoxCollider>();
        // The box keeps the same local centre and size as an unrotated asset. Measured in world
        // axes, its x and z spans would swap to 2.4 and 2.
        Near(new Vector3(0, 0.4f, -0.2f), Box.center);
        Near(new Vector3(2, 2.8f, 2.4f), Box.size);
    }

    [Fact]
    public void J98_MarkAssetMobileAddsTheTagOnce()
    {
        GameObject G = new GameObject("Crane");
        // On an object with no Tagged component, a Tagged component is added that holds only
        // Mobile.
        OptimisedEnvBuild.MarkAssetMobile(G);
        Assert.Equal(new[] { "Mobile" }, G.GetComponent<Tagged>().Tags);
        G.GetComponent<Tagged>().Tags = new[] { "Lifting" };
        OptimisedEnvBuild.MarkAssetMobile(G);
        OptimisedEnvBuild.MarkAssetMobile(G);
        // Existing tags are kept and Mobile is appended after them. Calls made once Mobile is
        // present add nothing.
        Assert.Equal(new[] { "Lifting", "Mobile" }, G.GetComponent<Tagged>().Tags);
    }

    [Fact]
    public void J99_RigidbodiesStayOnlyOnMobileAssets()
    {
        Build();
        // The Valve is marked before Optimise, because the pass decides by this tag which assets
        // keep a Rigidbody.
        OptimisedEnvBuild.MarkAssetMobile(Asset("Valve"));
        Optimise();
        Assert.Null(Asset("Pump").GetComponent<Rigidbody>());
        Assert.Contains("Removing Rigidbody From Pump", Debug.Logged);
        Rigidbody Rb = Asset("Valve").GetComponent<Rigidbody>();
        // The kept body is made kinematic with zero mass.
        Assert.True(Rb.isKinematic);
        Assert.Equal(0f, Rb.mass);
    }

    [Fact]
    public void J99_AnAnimatorKeepsThePartsBody()
    {
        Build();
        // An Animator on an unmarked asset is enough to keep its Rigidbody, kinematic and massless
        // as on a mobile asset.
        Asset("Valve").AddComponent<Animator>();
        Optimise();
        Rigidbody Rb = Asset("Valve").GetComponent<Rigidbody>();
        Assert.True(Rb != null && Rb.isKinematic && Rb.mass == 0f);
    }

    [Fact]
    public void J100_BindingBehavioursAreStripped()
    {
        Build();
        // The component is added to a child part, so the check goes through GetComponentInChildren
        // to cover parts below the asset root.
        Asset("Pump").transform.Find("Impeller").gameObject.AddComponent<AbsoluteAngle>();
        Asset("Valve").AddComponent<BindingResponse>();
        Asset("Valve").AddComponent<PositionBindingCombined>();
        Optimise();
        Assert.Null(Asset("Pump").GetComponentInChildren<AbsoluteAngle>());
        Assert.Null(Asset("Valve").GetComponent<BindingResponse>());
        Assert.Null(Asset("Valve").GetComponent<PositionBindingCombined>());
    }

    [Fact]
    public void J101_RelationsAreLinkedBothWays_UnknownTypeLogged()
    {
        // Relation type 1 links asset 1 to asset 2. Type 9, from 2 back to 1, is a type the build
        // has no relationship information for.
        Server.Write("relations.xml", "<relations><relation from=\"1\" to=\"2\" type=\"1\" /><relation from=\"2\" to=\"1\" type=\"9\" /></relations>");
        Build();
        Optimise();
        RelatedTo From = Asset("Pump").GetComponents<RelatedTo>().Single(R => R.Relationship == "Int_Connected");
        Assert.Same(Asset("Valve"), From.Target);
        // The link on the relation's from asset has Forwards false, and the link on its to asset
        // has Forwards true.
        Assert.False(From.Forwards);
        RelatedTo To = Asset("Valve").GetComponents<RelatedTo>().Single(R => R.Relationship == "Int_Connected");
        Assert.Same(Asset("Pump"), To.Target);
        Assert.True(To.Forwards);
        Assert.Contains("ERROR - Relationship Information Not Found For 9", Debug.Logged);
    }

    [Fact]
    public void J101_CreatedObjectsOverrideTheMapping()
    {
        // the Bypass Valve's Handle shows the Valve too, created after it
        Server.Write("details/3.xml", "<binding><identity path=\"Handle\" boundasset=\"2\"></identity></binding>");
        // Binding the Bypass Valve's Handle to asset 2 makes a second object showing the Valve,
        // built after the Valve itself. The Pump's Int_Connected link is then checked to target
        // this later Handle.
        Build();
        Optimise();
        GameObject Handle = Asset("Bypass Valve").transform.Find("Handle").gameObject;
        Assert.Contains(Asset("Pump").GetComponents<RelatedTo>(), R => R.Relationship == "Int_Connected" && R.Target == Handle);
    }
}
