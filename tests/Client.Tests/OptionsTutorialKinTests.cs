/*
 * Tests the options page, the tutorial's checks and the kinematic solvers by building each scene
 * through OptionsScene or MechanismScene, then driving the fake Screen, Input, EventSystem and
 * Frame clock, and reading the results back from components, PlayerPrefs, Application.LoadedLevels
 * and the Debug.Logged list. Each test starts from Frame.Reset in the constructor. Most outcomes
 * only show after Frame.Tick, so each test sets inputs, ticks, and then asserts. Near compares
 * vectors within a tolerance, Reported counts scenario completion lines, and DragUp measures how
 * far one mouse drag tilts the camera rig.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The options page, the tutorial checks and the kinematic solvers of kinv2.cs.
public class OptionsTutorialKinTests
{
    /// <summary>
    /// xUnit builds a new instance of the class for each test, so Frame.Reset runs before every
    /// test.
    /// </summary>
    public OptionsTutorialKinTests()
    {
        Frame.Reset();
    }

    /// <summary>
    /// Rotations built from Euler angles and quaternions carry small float errors, so vectors are
    /// compared by the length of their difference against 1e-3 instead of exactly.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + " got " + actual);
    }

    /// <summary>
    /// Counts exact matches, so a test can assert 0 before a check fires and exactly 1 after it,
    /// which shows the action was reported once and not again on later ticks.
    /// </summary>
    static int Reported(string action)
    {
        return Debug.Logged.Count(s => s == "Scenario action complete: " + action);
    }

    // -- Options page (J102-J110) --

    static Resolution Res(int w, int h, int hz = 60)
    {
        // refreshRate defaults to 60, so two entries of one size can differ only by rate, as
        // 1920x1080 at 60 and 144 do in J102.
        return new Resolution { width = w, height = h, refreshRate = hz };
    }

    [Fact]
    public void J102_Start_ListsEachSizeOnceWithItsRatio_AndSelectsTheCurrentOrCustom()
    {
        // Five screen modes collapse to four entries because the two 1920x1080 modes count as one
        // size. The current 2560x1080 is the third distinct size, which is why the expected value
        // is 2.
        Screen.SetResolutions(new[] { Res(1920, 1080), Res(1920, 1080, 144), Res(1280, 1024), Res(2560, 1080), Res(2048, 1024) });
        Screen.SetResolution(2560, 1080, true);
        OptionsPage P = OptionsScene.Build();
        Frame.Tick();

        // 2048x1024 is expected with no ratio suffix, unlike the other three sizes.
        Assert.Equal(new[] { "1920x1080 (16:9)", "1280x1024 (4:3)", "2560x1080 (21:9)", "2048x1024" }, P.ResolutionList.options.Select(o => o.text));
        Assert.Equal(2, P.ResolutionList.value);
        // On a fresh page the detail slider sits at 100 of a maximum of 500.
        Assert.Equal(500, P.DetailSlide.maxValue);
        Assert.Equal(100, P.DetailSlide.value);
        Assert.True(P.Fullscreen.isOn);
        Assert.False(P.HWCursor.isOn);
        Assert.False(P.NeverDisableAnim.isOn);
        Assert.Equal(0, P.ReloadList.value);

        // a size the screen does not list gets a "Custom" entry, which sets that size again
        Screen.SetResolution(1600, 900, true);
        P = OptionsScene.Build();
        Frame.Tick();
        // With 1600x900 the four sizes keep indices 0 to 3, and Custom becomes index 4 and is
        // selected.
        Assert.Equal("Custom", P.ResolutionList.options.Last().text);
        Assert.Equal(5, P.ResolutionList.options.Count);
        Assert.Equal(4, P.ResolutionList.value);
        Assert.True(P.Fullscreen.isOn);
        Assert.DoesNotContain(Debug.Logged, s => s.Contains("Exception"));
        // Unity's Dropdown raises onValueChanged only when the value actually changes. The list
        // therefore moves to 0 (1920 wide) first, so that the return to 4 is a real change that
        // has to restore 1600.
        P.ResolutionList.value = 0;
        P.ResolutionList.value = 4;
        Assert.Equal(1600, Screen.width);
    }

    // How far up a left drag of one unit of Mouse Y turns the rig's forward
    static float DragUp(OrbitalCamera Rig)
    {
        // The button and axis are held for one tick and released on a second tick, so no input
        // carries into the next measurement. A positive result means the forward vector tilted up.
        float Before = Rig.transform.forward.y;
        Input.SetMouseButton(0, true);
        Input.SetAxis("Mouse Y", 1);
        Frame.Tick();
        Input.SetMouseButton(0, false);
        Input.SetAxis("Mouse Y", 0);
        Frame.Tick();
        return Rig.transform.forward.y - Before;
    }

    [Fact]
    public void J103_J110_EachControlChangesItsSetting_AndANewPageReadsThemBack()
    {
        Screen.SetResolutions(new[] { Res(1920, 1080), Res(1280, 1024) });
        OptionsPage P = OptionsScene.Build();
        GameObject C = DataCore.GetCore();
        Frame.Tick();

        // Index 1 of the two listed sizes is 1280x1024.
        P.ResolutionList.value = 1;
        Assert.Equal(1280, Screen.width);
        Assert.Equal(1024, Screen.height);
        // 37.9 ends up as a threshold of 37, so the slider value is truncated, not rounded. J103
        // later expects that same 37 on the rebuilt page.
        P.DetailSlide.value = 37.9f;
        Assert.Equal(37, P.LODTweaking.Thresholds.z, 3);
        P.Fullscreen.isOn = false;
        Assert.False(Screen.fullScreen);
        P.HWCursor.isOn = true;
        // The hardware cursor toggle drives the camera rig's RemoteEnabled and stores 1 under
        // UseHardwareCursor.
        Assert.True(P.Cam.RemoteEnabled);
        Assert.Equal(1, PlayerPrefs.GetInt("UseHardwareCursor"));
        P.NeverDisableAnim.isOn = true;
        // On, the toggle sets the core's SmoothingThreshold to 0. Off, it sets 20. Each change is
        // also stored in PlayerPrefs.
        Assert.Equal(0, C.GetComponent<DynamicServerSource>().SmoothingThreshold);
        Assert.Equal(0, PlayerPrefs.GetInt("SmoothingThreshold"));
        P.NeverDisableAnim.isOn = false;
        Assert.Equal(20, C.GetComponent<DynamicServerSource>().SmoothingThreshold);
        Assert.Equal(20, PlayerPrefs.GetInt("SmoothingThreshold"));
        // The toggle is switched back on so the rebuilt page later has to read back true.
        P.NeverDisableAnim.isOn = true;
        // The touch toggle shows or hides the touch pad and switches the rig's touch controls to
        // match. Its stored value is 1 when on.
        P.TouchOption.isOn = false;
        Assert.False(P.TouchPad.activeSelf);
        Assert.False(P.Cam.TouchControlsActivated);
        P.TouchOption.isOn = true;
        Assert.True(P.TouchPad.activeSelf);
        Assert.True(P.Cam.TouchControlsActivated);
        Assert.Equal(1, PlayerPrefs.GetInt("TouchControls"));
        // a left drag with Mouse Y tilts the rig up, over a control not at all, and down once Invert Y is on
        Assert.True(DragUp(P.Cam) > 0.05f);
        // While the pointer is over a UI control, the same drag leaves the forward vector
        // unchanged.
        UnityEngine.EventSystems.EventSystem.SetPointerOver(P.InvertY.gameObject);
        Assert.Equal(0, DragUp(P.Cam), 4);
        UnityEngine.EventSystems.EventSystem.SetPointerOver(null);
        P.InvertY.isOn = true;
        Assert.True(P.Cam.InvertYAxis);
        Assert.Equal(1, PlayerPrefs.GetInt("InvertControllerY"));
        Assert.True(DragUp(P.Cam) < -0.05f);
        // Index 2 of the reload list is the Daily interval.
        P.ReloadList.value = 2;
        Assert.Equal("Daily", C.GetComponent<SceneReloader>().GetReloadInterval());

        // the panel, its camera rig and LOD controller are built again; the core stays
        foreach (GameObject G in UnityEngine.Object.FindObjectsOfType<GameObject>())
            if (G != C)
                UnityEngine.Object.Destroy(G);
        // The tick lets the destroyed objects go before the scene is rebuilt, so only the core
        // component survives into the new page.
        Frame.Tick();
        P = OptionsScene.Build();
        Frame.Tick();
        Assert.Equal(1, P.ResolutionList.value);
        Assert.False(P.Fullscreen.isOn);
        // 37 comes back, not 37.9, because the truncated value is what was stored.
        Assert.Equal(37, P.DetailSlide.value, 3);
        Assert.True(P.HWCursor.isOn);
        Assert.True(P.Cam.RemoteEnabled);
        Assert.True(P.InvertY.isOn);
        Assert.True(P.Cam.InvertYAxis);
        Assert.True(P.NeverDisableAnim.isOn);
        Assert.Equal(2, P.ReloadList.value);
    }

    [Fact]
    public void J110_TheChosenIntervalReloadsTheSceneOnceItHasPassed_NeverDoesNot()
    {
        OptionsPage P = OptionsScene.Build();
        Frame.Tick();
        // Index 1 chooses an interval that has not passed after 3500 on the clock. By 3700 the
        // scene "0" has loaded exactly once.
        P.ReloadList.value = 1;
        Frame.Tick(3500);
        Assert.Empty(Application.LoadedLevels);
        Frame.Tick(100);
        Frame.Tick(100);
        Assert.Equal(new[] { "0" }, Application.LoadedLevels);
        // Index 0 stops reloading: 100000 more on the clock adds no second load.
        P.ReloadList.value = 0;
        Frame.Tick(100000);
        Assert.Single(Application.LoadedLevels);
    }

    // -- Tutorial checks (J111-J115) --

    static BeginTutorial Begin()
    {
        // Clicking the button both enables the tutorial and makes it the Scenario instance that
        // the checks report to.
        BeginTutorial B = OptionsScene.BuildTutorial();
        B.GetComponent<Button>().onClick.Invoke();
        Assert.True(B.Tut.enabled);
        Assert.Same(B.Tut, Scenario.Instance);
        return B;
    }

    [Fact]
    public void J111_J112_Begin_ThenARayFromOriginHittingTheObject_ReportsOnceAndRemovesTheCheck()
    {
        // the eye starts turned away from the valve
        CheckRaycast Check = Begin().Tut.gameObject.GetComponentInChildren<CheckRaycast>();
        // On the first tick the eye faces away, so nothing is reported and the valve keeps its
        // MeshCollider.
        GameObject Valve = Check.gameObject;
        Frame.Tick();
        Assert.Equal(0, Reported("LookAtValve"));
        Assert.NotNull(Valve.GetComponent<MeshCollider>());

        // The identity rotation points the ray origin at the valve. After the report, the check
        // and the MeshCollider it relies on are both removed, and the second tick shows the report
        // is not repeated.
        Check.Origin.transform.rotation = Quaternion.identity;
        Frame.Tick();
        Frame.Tick();
        Assert.Equal(1, Reported("LookAtValve"));
        Assert.Null(Valve.GetComponent<CheckRaycast>());
        Assert.Null(Valve.GetComponent<MeshCollider>());
    }

    [Fact]
    public void J113_KeyChecks_ReportOnPressOnReleaseAndAfterHoldTimeAddsUp()
    {
        // the tutorial's step waits for L pressed, R released and keypad Enter held
        KeyPressCheck[] K = Begin().Tut.GetComponentsInChildren<KeyPressCheck>();
        // K[1] is the release check on R and is not kept.
        KeyPressCheck Press = K[0], Hold = K[2];

        Input.SetKey(KeyCode.L, true);
        Input.SetKey(KeyCode.R, true);
        Input.SetKey(KeyCode.KeypadEnter, true);
        // With all three keys down for 0.6, only the press check fires, and it then disables
        // itself. The hold check needs more than this single 0.6.
        Frame.Tick(0.6f);
        Assert.Equal(1, Reported("Pressed"));
        Assert.False(Press.enabled);
        Assert.Equal(0, Reported("Released"));
        Assert.Equal(0, Reported("Held"));

        // Releasing R reports Released. Keypad Enter is let go at the same time, before its hold
        // time is reached.
        Input.SetKey(KeyCode.R, false);
        Input.SetKey(KeyCode.KeypadEnter, false);
        Frame.Tick(0.6f);
        Assert.Equal(1, Reported("Released"));
        Assert.Equal(0, Reported("Held"));

        // Two held ticks of 0.6 make Held report, and the hold check then disables itself.
        Input.SetKey(KeyCode.KeypadEnter, true);
        Frame.Tick(0.6f);
        Frame.Tick(0.6f);
        Assert.Equal(1, Reported("Held"));
        Assert.False(Hold.enabled);
    }

    [Fact]
    public void J114_J115_RotateCheck_ReportsPastMaxRotate_EvenWithoutAScenario_AndEnableMonitorLogs()
    {
        // the wheel turns 45 before the tutorial begins, then 20 and 45 after
        BeginTutorial B = OptionsScene.BuildTutorial();
        RotateCheck R = B.Tut.gameObject.GetComponentInChildren<RotateCheck>();
        // With no scenario begun, passing the limit only disables the check. Nothing is reported
        // and no exception is logged.
        R.transform.rotation = Quaternion.Euler(0, 45, 0);
        Frame.Tick();
        Assert.False(R.enabled);
        Assert.Equal(0, Reported("Turned"));
        Assert.DoesNotContain(Debug.Logged, s => s.Contains("Exception"));

        B.GetComponent<Button>().onClick.Invoke();
        // The check is re-enabled by hand after Begin. At 20 it tracks CurrentRotation and stays
        // enabled, and at 45 it reports, so the limit lies above 20 and at most 45.
        R.enabled = true;
        R.transform.rotation = Quaternion.Euler(0, 20, 0);
        Frame.Tick();
        Assert.Equal(20, R.CurrentRotation, 2);
        Assert.True(R.enabled);
        R.transform.rotation = Quaternion.Euler(0, 45, 0);
        Frame.Tick();
        Assert.Equal(1, Reported("Turned"));
        Assert.False(R.enabled);

        // The EnableMonitor logs a line when its panel is enabled and another when it is
        // deactivated.
        Assert.Contains("Panel has been enabled", Debug.Logged);
        B.Tut.gameObject.GetComponentInChildren<EnableMonitor>().gameObject.SetActive(false);
        Assert.Equal("Panel has been disabled", Debug.Logged.Last());
    }

    // -- Kinematics (J116-J124) --

    [Fact]
    public void J116_AnimationSplitter_FindsItsPropertiesLate_SwitchesClipOverThreshold_AndSetsTimeFromRange()
    {
        ConditionalAnimationSplitter S = MechanismScene.Door();
        GameObject G = S.gameObject;
        Animation A = G.GetComponent<Animation>();
        // The first tick runs before the Mode and Open variables exist, so the splitter has to
        // find them on a later tick.
        Frame.Tick();

        // Open is 50 of a range of 200, so normalizedTime is 50 / 200 = 0.25. Speed 0 holds the
        // clip at that point instead of playing it.
        SharedVariable Mode = MechanismScene.Var(G, "Mode", "100");
        SharedVariable Open = MechanismScene.Var(G, "Open", "50", 200);
        Frame.Tick();
        Assert.Equal(0.25f, A["Swing"].normalizedTime);
        Assert.Equal(0, A["Swing"].speed);

        // Mode 101 switches to Slide, and Open 150 sets Slide to 150 / 200 = 0.75. Swing stays
        // frozen at its last 0.25.
        Mode.Set("101", true);
        Open.Set("150", true);
        Assert.Equal(0.75f, A["Slide"].normalizedTime);
        Assert.Equal(0, A["Slide"].speed);
        Assert.Equal(0.25f, A["Swing"].normalizedTime);

        // Inverted, the same 150 gives 1 - 0.75 = 0.25.
        S.Invert = true;
        Open.Set("150", true);
        Assert.Equal(0.25f, A["Slide"].normalizedTime);
    }

    [Fact]
    public void J117_HoldAbsoluteAngle_TiltsForwardAxisToAmount_WhenAmountChanges()
    {
        HoldAbsoluteAngle H = MechanismScene.Arm().HingedObject.parent.Find("Bucket").GetComponent<HoldAbsoluteAngle>();
        // 30 degrees below the horizontal gives y = -sin 30 = -0.5 and z = cos 30. The second tick
        // shows the angle holds steady without further change.
        H.Amount = 30;
        Frame.Tick();
        // the code's sign: a positive angle holds the forward (y) axis below the horizontal
        Near(new Vector3(0, -0.5f, Mathf.Sqrt(3) / 2), H.transform.up);
        Frame.Tick();
        Near(new Vector3(0, -0.5f, Mathf.Sqrt(3) / 2), H.transform.up);

        // A negative amount tilts the axis above the horizontal: y = +sin 20.
        H.Amount = -20;
        Frame.Tick();
        Near(new Vector3(0, Mathf.Sin(20 * Mathf.Deg2Rad), Mathf.Cos(20 * Mathf.Deg2Rad)), H.transform.up);
    }

    [Fact]
    public void J118_KinAngleSolver_TurnsToTheCircleIntersection_AndHandsTheHingeAngleOn()
    {
        // circles of radius 5 about the solver and 4 about the remote hinge meet at (y 4, z 3)
        KinAngleSolver K = MechanismScene.Arm();
        Frame.Tick();

        // The intersection is 5 from the solver and 4 from the hinge. The angle handed to the
        // hinged object is -90.
        Near(new Vector3(0, 4, 3), K.DebugSphere.position);
        Assert.Equal(-90, K.HingedObject.GetComponent<HoldAbsoluteAngle>().Amount, 3);
        // local X turned by asin(3/5) + OffsetB 180: the solver's -y points at the intersection
        Near(new Vector3(0, -0.8f, -0.6f), K.transform.up);

        // nothing solved again while the reach length stays the same
        K.transform.localRotation = Quaternion.identity;
        Frame.Tick();
        Assert.True(K.transform.localRotation == Quaternion.identity);

        // the remote hinge moved round to z -3, at the same distance: solved again
        K.HingePointRemote.position = new Vector3(0, 0, -3);
        Frame.Tick();
        Near(new Vector3(0, 4, -3), K.DebugSphere.position);
    }

    [Fact]
    public void J119_ElbowSolver_TurnsTheOtherObjectTowardTheHingeCircle_UnlessHingesMeet()
    {
        // the forearm starts at 90 about y; the hinge point lies 60 degrees off z from it
        KinElbowSolver E = MechanismScene.Elbow();
        Frame.Tick();
        // The forearm ends at 30 about y, turned 60 back from its starting 90.
        Assert.True(E.OtherObject.rotation == Quaternion.Euler(0, 30, 0), E.OtherObject.rotation.eulerAngles.ToString());

        // After the hinge point is moved, the rotation stays at 30.
        E.HingePointLocal.position = new Vector3(0, 3, 4.1f);
        Frame.Tick();
        Assert.True(E.OtherObject.rotation == Quaternion.Euler(0, 30, 0));
    }

    [Fact]
    public void J120_JointSolver2_TurnsItselfAndLinkSideOnToTheCircleIntersection()
    {
        // radius 3 about the solver, radius 4 about the crank at x 5: they meet at (1.8, 0, 2.4)
        KinJointSolver2 J = MechanismScene.Crank();
        Frame.Tick();
        Frame.Tick();

        // The intersection 1.8, 0, 2.4 is 3 × (0.6, 0, 0.8), so the solver's and the link's -right
        // both point along that unit vector.
        Near(new Vector3(0.6f, 0, 0.8f), -J.transform.right);
        Near(new Vector3(0.6f, 0, 0.8f), -J.Link.transform.right);
    }

    [Fact]
    public void J121_KinLevelOut_TurnsAboutYByTheMeasuredDifference_WhenTheParentTurns()
    {
        Transform Arm = MechanismScene.Arm().HingedObject.parent;
        KinLevelOut L = Arm.Find("Platform").GetComponent<KinLevelOut>();
        // While the parent has not turned, an amount of 10 leaves the local rotation untouched.
        L.Amount = 10;
        Frame.Tick();
        Assert.True(L.transform.localRotation == Quaternion.identity);

        // rolled 30 degrees: -right points 30 below the horizontal, so the difference is 10 - (-30)
        Arm.rotation = Quaternion.Euler(0, 0, 30);
        Frame.Tick();
        Frame.Tick();
        // The difference of 40 is applied as a turn of -40 about local y.
        Assert.True(L.transform.localRotation == Quaternion.Euler(0, -40, 0), L.transform.localRotation.eulerAngles.ToString());
    }

    [Fact]
    public void J122_J123_PointTowards_FacesTarget_AndStretchTowards_ScalesWithDistance()
    {
        // the goal 4 ahead, the anchor 4 above the spring of length 2
        KinPointTowards P = MechanismScene.Pointer();
        KinStretchTowards S = MechanismScene.Spring();
        Frame.Tick();
        // The goal 4 ahead lies along +x. The spring's y scale is 4 / 2 = 2.
        Near(new Vector3(1, 0, 0), P.transform.forward);
        Near(new Vector3(1, 2, 1), S.transform.localScale);

        P.Target.transform.position = new Vector3(-3, 0, 0);
        S.Target.transform.position = new Vector3(0, -6, 0);
        Frame.Tick();
        Near(new Vector3(0, 0, 1), P.transform.forward);
        // The anchor 6 away gives a y scale of 6 / 2 = 3. The x and z scales stay 1.
        Near(new Vector3(1, 3, 1), S.transform.localScale);
    }

    [Fact]
    public void J124_KinStroke_MovesTargetAgainstWorldDirectionByValueTimesScale()
    {
        // the cylinder turned 90 about y, its rod 1 out along local z, Stroke 500 of 1000
        KinStroke K = MechanismScene.Stroke();
        SharedVariable V = K.GetComponent<SharedVariable>();
        Frame.Tick();
        // local +x is world -z, so the rod moves 0.5 along +z
        Near(new Vector3(1, 0, 0.5f), K.Target.transform.position);

        // Setting a value applies it at once with no tick: 200 / 1000 = 0.2.
        V.Set("200", true);
        Near(new Vector3(1, 0, 0.2f), K.Target.transform.position);
        // "^" does not change the target, which stays at 0.2.
        V.Set("^", true);
        Near(new Vector3(1, 0, 0.2f), K.Target.transform.position);
        // Inverted, 200 gives 1 - 0.2 = 0.8 of the stroke.
        K.Invert = true;
        V.Set("200", true);
        Near(new Vector3(1, 0, 0.8f), K.Target.transform.position);

        // a value not there yet when the stroke starts
        MechanismScene.Stroke().PropName = "Later";
        // A second stroke whose PropName names a variable that does not exist yet must tick
        // without logging an exception.
        Frame.Tick();
        Assert.DoesNotContain(Debug.Logged, s => s.Contains("Exception"));
    }
}
