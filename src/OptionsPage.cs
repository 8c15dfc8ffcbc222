/*
 * Loads the current display, camera, level-of-detail, reload and smoothing settings into the
 * options UI on Start, and its public handlers are called from UI events to push each change back.
 * Changes go to Screen, the OrbitalCamera, AdvancedLOD, components on the DataCore object and
 * PlayerPrefs. The resolution dropdown and ResSet are filled in step during Start, so a dropdown
 * index is also an index into ResSet. Values written to PlayerPrefs as 0/1 or 0/20 match what
 * Start reads back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OptionsPage : MonoBehaviour
{
    public Dropdown ResolutionList;
    public Toggle Fullscreen;
    public Toggle HWCursor;
    public Toggle InvertY;

    public Slider DetailSlide;
    public Toggle NeverDisableAnim;

    public OrbitalCamera Cam;
    public Dropdown ReloadList;

    public AdvancedLOD LODTweaking;

    float InitialThreshold = 50.0f;

    public GameObject TouchPad;
    public Toggle TouchOption;

    /// <summary>
    /// Parallel to the resolution dropdown's options, one Resolution per entry.
    /// </summary>
    List<Resolution> ResSet = new List<Resolution>();

    /// <summary>
    /// Labels a resolution by its width/height ratio; 1920x1080 gives 1.777 and " (16:9)",
    /// 1280x1024 gives 1.25 and " (4:3)". The 16:9 range is tested before 16:10, so exactly 1.65 is
    /// 16:9. Ratios below 0.9, from 1.1 to 1.2, from 1.4 to 1.5 and from 1.9 to 2.3 fall through to
    /// the empty string.
    /// </summary>
    string TranslateRatio(Resolution R)
    {
        float asptr = (float)R.width / (float)R.height;
        if (asptr >= 1.2 && asptr <= 1.4)
        {
            return " (4:3)";
        }
        if(asptr >= 0.9 && asptr <= 1.1)
        {
            return " (1:1)";
        }
        if(asptr >= 1.65 && asptr <= 1.9)
        {
            return " (16:9)";
        }
        if(asptr >= 1.5 && asptr <= 1.65)
        {
            return " (16:10)";
        }
        if(asptr >= 2.3 && asptr <= 2.4)
        {
            return " (21:9)";
        }
        if(asptr > 2.4)
        {
            return " (Ultra-Wide)";
        }
        return string.Empty;
    }

    // Use this for initialization
    void Start ()
    {
        // Picks the option whose text is exactly equal to the reloader's interval string.
        ReloadList.value = ReloadList.options.FindIndex(z =>
        {
            return z.text == DataCore.GetCore().GetComponent<SceneReloader>().GetReloadInterval();
        });

        List<string> Resolutions = new List<string>();

        int OptimalResolution = -1;
        int ResIndex = -1;

        foreach (var R in Screen.resolutions)
        {
            string Res = string.Format("{0}x{1}{2}", R.width, R.height, TranslateRatio(R));

            // Screen.resolutions can list the same size more than once, for example at several
            // refresh rates; the label carries no refresh rate, so only the first such entry is
            // kept. ResIndex counts only kept entries, so it stays aligned with Resolutions and
            // ResSet.
            if (Resolutions.Contains(Res) == false)
            {
                Resolutions.Add(Res);
                ResSet.Add(R);
                ResIndex++;
                // Only width and height are compared, so the match is the first kept entry of the
                // current size.
                if (R.width == Screen.currentResolution.width &&
                    R.height == Screen.currentResolution.height)
                {
                    OptimalResolution = ResIndex;
                }
            }
        }

        // The slider runs from 1 up to AdvancedLOD.MaxDist and starts at the z threshold.
        InitialThreshold = AdvancedLOD.MaxDist;
        DetailSlide.maxValue = InitialThreshold;
        DetailSlide.minValue = 1;

        int ViewDist = PlayerPrefs.GetInt("LODDistance");

        DetailSlide.value = LODTweaking.Thresholds.z;

        // When the current size is not in the list, a "Custom" entry is appended, with the current
        // size as its ResSet element.
        if(OptimalResolution == -1)
        {
            Resolutions.Add("Custom");
            ResSet.Add(Screen.currentResolution);
            OptimalResolution = Resolutions.Count - 1;
        }

        ResolutionList.ClearOptions();
        ResolutionList.AddOptions(Resolutions);
        ResolutionList.value = OptimalResolution;
        ResolutionList.Select();

        Fullscreen.isOn = Screen.fullScreen;

        // Only a stored 1 turns these on; any other value leaves the camera's existing setting,
        // which the toggles then mirror.
        if(PlayerPrefs.GetInt("UseHardwareCursor") == 1)
        {
            Cam.RemoteEnabled = true;
        }

        if(PlayerPrefs.GetInt("InvertControllerY") == 1)
        {
            Cam.InvertYAxis = true;
        }

        HWCursor.isOn = Cam.RemoteEnabled;
        InvertY.isOn = Cam.InvertYAxis;

        var ss = DataCore.GetCore().GetComponent<DynamicServerSource>();

        // A threshold of 0 or below shows as "never disable", matching the 0 that NeverDisable
        // writes when switched on.
        if(ss.SmoothingThreshold > 0)
        {
            NeverDisableAnim.isOn = false;
        }
        else
        {
            NeverDisableAnim.isOn = true;
        }
    }

    /// <summary>
    /// The index comes from the dropdown, which lines up with ResSet, the "Custom" entry included.
    /// </summary>
    public void ChangeResolution(int i)
    {
        Resolution targres = ResSet[i];
        // Keeps the current fullscreen state and changes only the size.
        Screen.SetResolution(targres.width, targres.height, Screen.fullScreen);
    }

    public void ChangeDistance(float i)
    {
        // The slider value is truncated, so 37.8 becomes 37.
        AdvancedLOD.ChangeThresholdBase((int)i);
    }

    /// <summary>
    /// Keeps the current resolution size and changes only the fullscreen flag.
    /// </summary>
    public void ChangeMode(bool i)
    {
        if(i)
        {
            Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
            Screen.fullScreen = true;
        }
        else
        {
            Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, false);
            Screen.fullScreen = false;
        }
    }

    public void ChangeHWCursor(bool b)
    {
        Cam.RemoteEnabled = b;

        // Stored as 0/1, the form Start checks against.
        if (!b)
        {
            PlayerPrefs.SetInt("UseHardwareCursor", 0);
        }
        else
        {
            PlayerPrefs.SetInt("UseHardwareCursor", 1);
        }
    }

    public void NeverDisable(bool b)
    {
        var ss = DataCore.GetCore().GetComponent<DynamicServerSource>();

        if(b)
        {
            // Turning the option on sets the threshold to 0; off restores 20, both live and in
            // PlayerPrefs.
            ss.SmoothingThreshold = 0;
        }
        else
        {
            ss.SmoothingThreshold = 20;
        }

        if(b)
        {
            PlayerPrefs.SetInt("SmoothingThreshold", 0);
        }
        else
        {
            PlayerPrefs.SetInt("SmoothingThreshold", 20);
        }
    }

    public void ToggleTouchControls()
    {
        // Does nothing when no touch pad is assigned. The camera used here is found through the
        // main camera's parent, not the Cam field.
        if(TouchPad != null)
        {
            TouchPad.SetActive(TouchOption.isOn);
            var cam = Camera.main.transform.parent.GetComponent<OrbitalCamera>();
            cam.TouchControlsActivated = TouchOption.isOn;
            if (TouchOption.isOn)
            {
                PlayerPrefs.SetInt("TouchControls", 1);
            }
            else
            {
                PlayerPrefs.SetInt("TouchControls", 0);
            }
        }
    }

    public void ChangeYAxis(bool b)
    {
        Cam.InvertYAxis = b;

        if (!b)
        {
            PlayerPrefs.SetInt("InvertControllerY", 0);
        }
        else
        {
            PlayerPrefs.SetInt("InvertControllerY", 1);
        }
    }

    public void SetReloadInterval()
    {
        var sre = DataCore.GetCore().GetComponent<SceneReloader>();
        // Passes the selected option's text, the same string form Start compares against.
        sre.SetReloadInterval(ReloadList.options[ReloadList.value].text);
    }
}
