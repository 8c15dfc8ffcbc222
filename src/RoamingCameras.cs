/*
 * Keeps a list of sub-cameras, each paired with a control strip under this object whose
 * SortButtons looks up its own place in the list. Adding, removing and reordering change the list,
 * then have every strip recompute that place. Each frame Update sizes and positions the strips
 * from list order, either as a column or as a near-square grid.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Picture-in-picture sub-cameras. Each has its camera and a control strip (SortCanvas, with
// SortButtons) that stands for its panel: a column at Offset, CamScreenSize of the screen height
// each, or in view-all mode a grid over the whole screen.
public class RoamingCameras : MonoBehaviour
{
    public enum SubCameraType { Perspective, Feed }

    public class SubCamera
    {
        public Camera Cam;
        public SubCameraType CamType;
        public GameObject SortCanvas;
    }

    public List<SubCamera> cameras = new List<SubCamera>();
    public float CamScreenSize = 0.25f;
    public Vector2 Offset;

    bool viewAll;

    // A camera at that pose, moving with the parent when one is given.
    public void AddCamera(Vector3 pos, Quaternion rot, GameObject parent)
    {
        Camera c = AddSubCamera("SubCamera", SubCameraType.Perspective);
        c.transform.position = pos;
        c.transform.rotation = rot;
        if (parent != null)
            c.transform.SetParent(parent.transform, true);
    }

    internal Camera AddSubCamera(string name, SubCameraType type)
    {
        SubCamera sc = new SubCamera();
        sc.CamType = type;
        sc.Cam = new GameObject(name).AddComponent<Camera>();
        sc.SortCanvas = new GameObject("SortCanvas");
        sc.SortCanvas.AddComponent<RectTransform>();
        sc.SortCanvas.transform.SetParent(transform, false);
        sc.SortCanvas.AddComponent<SortButtons>().Roaming = this;
        cameras.Add(sc);
        // Each SortButtons caches its list index, so every strip must be refreshed whenever the
        // list changes.
        Reindex();
        return sc.Cam;
    }

    public void RemoveCamera(int i)
    {
        Destroy(cameras[i].Cam.gameObject);
        Destroy(cameras[i].SortCanvas);
        cameras.RemoveAt(i);
        Reindex();
    }

    public void SortCameraUp(int i)
    {
        // At the first position nothing moves.
        if (i > 0)
            Swap(i, i - 1);
    }

    public void SortCameraDown(int i)
    {
        // At the last position nothing moves.
        if (i < cameras.Count - 1)
            Swap(i, i + 1);
    }

    public void SwitchViewMode()
    {
        viewAll = !viewAll;
    }

    void Swap(int a, int b)
    {
        SubCamera t = cameras[a];
        cameras[a] = cameras[b];
        cameras[b] = t;
        Reindex();
    }

    void Reindex()
    {
        foreach (SubCamera sc in cameras)
            sc.SortCanvas.GetComponent<SortButtons>().UpdateIndex();
    }

    void Update()
    {
        // The grid has ceil(sqrt(count)) columns. For example, 5 cameras give 3 columns, so h is a
        // third of the screen height.
        int cols = viewAll ? (int)Math.Ceiling(Math.Sqrt(cameras.Count)) : 1;
        float h = viewAll ? Screen.height / (float)cols : Screen.height * CamScreenSize;
        // The width follows the screen's aspect ratio: h 270 on a 1920x1080 screen gives w 480.
        float w = h * Screen.width / Screen.height;
        for (int i = 0; i < cameras.Count; i++)
        {
            RectTransform r = cameras[i].SortCanvas.GetComponent<RectTransform>();
            r.sizeDelta = new Vector2(w, h);
            // In the grid, strip 4 of 5 lands at column 1, row 1, i.e. (w, -h). In the column,
            // each strip sits h below the previous one, starting at Offset.
            r.anchoredPosition = viewAll ? new Vector2(i % cols * w, -(i / cols) * h) : new Vector2(Offset.x, Offset.y - i * h);
        }
    }
}
