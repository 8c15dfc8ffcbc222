using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Connect mode on the pump: Int_Connected (physical) to the tank and from the valve, Powered By
// (logical) to the board; the pump has two named connection points. The scene's camera looks down
// from 20 above the rig's pivot, so a click at the screen centre lands on the top of the asset in focus.
public class ConnectionEditorTests : IDisposable
{
	EditorFixture S = new EditorFixture();
	GameObject Pump, Tank, Board, Valve;
	static readonly Vector3 Centre = new Vector3(960, 540, 0);

	public ConnectionEditorTests()
	{
		Pump = S.Asset("Pump", 7, Vector3.zero);
		Tank = S.Asset("Tank", 8, new Vector3(5, 0, 0));
		Board = S.Asset("Board", 9, new Vector3(0, 2, 0)); // hangs over the pump, off the editor layer
		Valve = S.Asset("Valve", 10, new Vector3(-5, 0, 0));
		RelatedTo.DefineRelationship("Int_Connected", Pump, Tank);
		RelatedTo.DefineRelationship("Powered By", Pump, Board);
		RelatedTo.DefineRelationship("Int_Connected", Valve, Pump);
		Point("Inlet", new Vector3(-0.5f, 0, 0), new Vector3(-1, 0, 0));
		Point("Outlet", new Vector3(0.5f, 0, 0), new Vector3(1, 0, 0));
		S.Edit(Pump);
		S.Push("Link");
		Frame.Tick();
	}

	public void Dispose() { S.Dispose(); }

	void Point(string name, Vector3 pos, Vector3 normal)
	{
		GameObject m = new GameObject("Marker");
		m.transform.localPosition = pos;
		m.transform.localRotation = Quaternion.LookRotation(normal);
		m.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
		ConnectionPoint cp = Pump.AddComponent<ConnectionPoint>();
		cp.Name = name;
		cp.Detail = new ConnectionPoint.PointInfo(m);
		UnityEngine.Object.Destroy(m);
	}

	List<GameObject> Rows()
	{
		List<GameObject> rows = new List<GameObject>();
		foreach (Transform t in S.List.transform)
			if (t.gameObject != S.Row && t.gameObject.activeSelf)
				rows.Add(t.gameObject);
		return rows;
	}

	static string Label(GameObject row, string part) { return row.transform.Find(part).GetComponent<Text>().text; }
	static Color Paint(GameObject g) { return g.GetComponent<MeshRenderer>().material.GetColor("_Color"); }
	static Transform Marker(GameObject g) { return g.transform.GetChild(g.transform.childCount - 1); } // the mouse marker

	// Picks the pump -> tank row; the pump's connection point editor starts
	void Choose()
	{
		Rows()[0].transform.Find("RelatedBy").GetComponent<Button>().onClick.Invoke();
		Frame.Tick();
	}

	// Start connector: click the pump at the centre, size it 0.2 out, commit; the tank's editor starts
	void PlaceStart()
	{
		EditorFixture.Click(Centre);
		EditorFixture.Click(EditorFixture.Over(0.2f, 0, 0.5f));
		EditorFixture.Click(Centre);
	}

	[Fact]
	public void J65_StartConnectingListsOneRowPerPhysicalRelationship()
	{
		Assert.True(S.Conn.ConnectionUI.activeSelf);
		Assert.False(S.Conn.OtherUIs.activeSelf);
		Assert.Equal("Draw the relationship where this asset...", S.Conn.UIHelpText.text);
		List<GameObject> rows = Rows();
		Assert.Equal(new[] { "Tank Feeds", "Valve Is Fed By" }, rows.ConvertAll(r => Label(r, "AssetName") + " " + Label(r, "RelatedBy")).ToArray());
		Assert.Equal(new Color(0x30 / 255f, 0x80 / 255f, 1f), rows[0].transform.Find("LeftColour").GetComponent<Image>().color);
	}

	[Fact]
	public void J66_J67_ConnectorsArePlacedOnTheStartThenTheTargetJoinedAndCompleteRestores()
	{
		Choose();
		Assert.Equal("Click where the connection begins, or choose below...", S.Conn.UIHelpText.text);
		Assert.Equal(new[] { "Inlet", "Outlet" }, Rows().ConvertAll(r => Label(r, "AssetName")).ToArray());
		Assert.Equal((27, 27), (Pump.layer, Tank.layer));
		Assert.Equal(0.4f, Paint(Board).a, 4);
		Assert.Equal((0f, 1f), (Paint(Tank).a, Paint(Pump).a)); // not faded (the pump keeps its highlight)
		Assert.False(Pump.GetComponent<BoxCollider>().enabled);
		Assert.True(Pump.GetComponent<MeshCollider>().enabled);
		EditorFixture.Near(new Vector3(-0.5f, 0, 0), Pump.transform.GetChild(0).position); // Inlet's marker

		PlaceStart();
		Assert.Equal("Click where the connection ends, or choose below...", S.Conn.UIHelpText.text);
		Transform end = Marker(Tank);
		EditorFixture.Near(new Vector3(5, 0.5f, 0), end.position);
		Assert.Equal(0.2f * (float)Math.Sqrt(3), end.localScale.x, 3); // as wide as the start connector
		EditorFixture.Click(Centre);
		Assert.Equal("Use the keypad to perform any final adjustments on the position of the connector.", S.Conn.UIHelpText.text);
		EditorFixture.Click(Centre);
		Assert.Equal("Draw the route your pipework takes.\nUse <i>shift</i> to disable clamping.", S.Conn.UIHelpText.text);
		LineRenderer line = Pump.transform.Find("Connection").GetComponent<LineRenderer>();
		Assert.Equal(4, line.positionCount);
		EditorFixture.Near(new Vector3(0, 0.5f, 0), line.GetPosition(0));
		EditorFixture.Near(new Vector3(5, 0.5f, 0), line.GetPosition(3));

		// Complete restores the colliders, layers and fades and returns to Translate
		Assert.Equal((0, 0), (Pump.layer, Tank.layer));
		foreach (GameObject g in new[] { Pump, Tank })
			Assert.True(g.GetComponent<BoxCollider>().enabled && !g.GetComponent<MeshCollider>().enabled);
		Assert.Equal(0f, Paint(Board).a);
		Assert.False(S.Conn.ConnectionUI.activeSelf);
		Assert.Equal(new Color(1, 1, 0, 0.5f), S.Editor.MoveButton.GetComponent<Button>().colors.normalColor);
		Assert.Null(Pump.GetComponent<ConnectionPointEditor>());
		Assert.Null(Tank.GetComponent<ConnectionPointEditor>());
	}

	[Fact]
	public void ANamedPointsRowStartsTheConnectionAtThatPoint()
	{
		Choose();
		Rows()[0].transform.Find("AssetName").GetComponent<Button>().onClick.Invoke(); // Inlet
		Frame.Tick();
		Assert.Equal("Click where the connection ends, or choose below...", S.Conn.UIHelpText.text);
		EditorFixture.Click(Centre);
		EditorFixture.Click(Centre);
		EditorFixture.Near(new Vector3(-0.5f, 0, 0), Pump.transform.Find("Connection").GetComponent<LineRenderer>().GetPosition(0));
	}

	[Fact]
	public void MarkerOnATurnedAssetFacesOutOfTheFaceUnderTheMouse()
	{
		Pump.transform.rotation = Quaternion.Euler(90, 0, 0);
		Choose();
		Input.SetMousePosition(Centre);
		Frame.Tick();
		EditorFixture.Near(Vector3.up, Marker(Pump).forward);
	}

	[Fact]
	public void StartMarkerIsSizedByTheMouseWithAFloorAndSlidByTheKeypad()
	{
		Choose();
		EditorFixture.Click(Centre);
		Transform m = Marker(Pump);
		EditorFixture.Near(new Vector3(0, 0.5f, 0), m.position);
		Assert.Equal(0.1f, m.localScale.x, 4);                          // never below 0.1
		Vector3 at = EditorFixture.Over(0.2f, 0, 0.5f);
		Input.SetMousePosition(at);
		Frame.Tick();
		Assert.Equal(0.2f * (float)Math.Sqrt(3), m.localScale.x, 3);    // distance on the face x |lossyScale|
		EditorFixture.Click(at);
		EditorFixture.Hold(KeyCode.Keypad6, 10);                          // 0.1 a second
		EditorFixture.Near(new Vector3(0.02f, 0.5f, 0), m.position, 1e-3f);
		Input.SetKey(KeyCode.LeftShift, true);
		EditorFixture.Hold(KeyCode.Keypad4, 5);                           // 1 a second with Shift
		EditorFixture.Near(new Vector3(-0.08f, 0.5f, 0), m.position, 1e-3f);
	}
}
