using System.Collections.Generic;
using System;
using UnityEngine;

//Module for drawing a cylinder through certain points in space
//Used for decorative purposes and most likely for testing pathfinding
public class CosmeticLinks : MonoBehaviour {
	/// <summary>
	/// Style is not read by this class.
	/// </summary>
	public enum LinkStyle {
		pipe,
		cable,
		ducting,
		invisible
	}
	public LinkStyle Style;
	/// <summary>
	/// This is cleared once the ring has four vertices or fewer, and it is never read here.
	/// </summary>
	private bool SmoothShaded = true;
	public Material MaterialToUse;
	public List<Vector3> Points = new List<Vector3>();
	public float Diameter = 1;
	void Start () {
		if(Points.Count > 0) {
			Generate();
		}
	}
	/// <summary>
	/// Builds one ring of the tube in the XY plane, facing +Z, with radius Diameter/2. With 6
	/// vertices the step is 60 degrees, so the first vertex sits at (D/2, 0, 0).
	/// </summary>
	Vector3[] CreateVerticies () {
		int Iter = 6;
		List<Vector3> Verts = new List<Vector3>();
		int Total = Iter;
		//Don't do something silly
		if(Iter == 1) {
			Total = 2;
		}
		//Generate points on a circle
		float Angle = Mathf.Deg2Rad * 360f / Total;
		for(int I = 0; I < Iter; I ++) {
			float Radians = Angle * I;
			float X = (Diameter / 2.0f) * Mathf.Cos(Radians);
			float Y = (Diameter / 2.0f) * Mathf.Sin(Radians);
			Verts.Add(new Vector3(X, Y, 0));
		}

		if(Verts.Count <= 4) {
			SmoothShaded = false;
		}
		return Verts.ToArray();
	}
	/// <summary>
	/// Stitches the last two rings, each VCount vertices long and sitting at the end of Verts, into
	/// a quad strip. It returns 6 indices per ring vertex.
	/// </summary>
	int[] MatchVerts(ref List<Vector3> Verts, int VCount) {
		List<int> NewTris = new List<int>();
		int RCountStart = Verts.Count - VCount * 2;
		int NewStart = RCountStart + VCount;
		
		//Find nearest vertex to three
		//Look at the opposite sides
		//Better rotation fitting
		int RStart = RCountStart;
		int RTopClosest = -1;
		int RBotClosest = -1;

		int NStart = NewStart;
		int NTopClosest = -1;
		int NBotClosest = -1;

		int NCount = Verts.Count;

		//Find the closest vertex in the original list
		float ClosestDistance = float.MaxValue;
		int ClosestJ = -1;
		for(int I = 0; I < VCount; I ++) {
			for(int J = 0; J < VCount; J ++) {
				Vector3 P = (Verts[RCountStart + I] - Verts[RCountStart + VCount + J]);
				float D = P.sqrMagnitude;
				if(D < ClosestDistance) {
					ClosestDistance = D;
					ClosestJ = J;
					RTopClosest = I;
					RBotClosest = J;
					//Cache ID
				}
			}
		}
		//Get hull size and stop it from going out of bounds
		int Offset = RBotClosest - RTopClosest;
		//Match bottom of structure
		NTopClosest = RTopClosest;
		NBotClosest = RBotClosest;

		ClosestDistance = float.MaxValue;
		ClosestJ = -1;
		int RTopNextClosest = -1;
		int RBotNextClosest = -1;
		for(int I = 0; I < VCount; I ++) {
			if(I == NTopClosest) {
				continue;
			}
			for(int J = 0; J < VCount; J ++) {
				if(J == NBotClosest) {
					continue;
				}
				Vector3 P = (Verts[RCountStart + I] - Verts[RCountStart + VCount + J]);
				float D = P.sqrMagnitude;
				if(D < ClosestDistance) {
					ClosestDistance = D;
					ClosestJ = J;
					RTopNextClosest = I;
					RBotNextClosest = J;
				}
			}
		}
		//Special case to prevent this problem
		if(RTopNextClosest == 0 && RTopClosest == VCount - 1) {
			RTopNextClosest = VCount;
		}
		if(RBotNextClosest == 0 && RBotClosest == VCount - 1) {
			RBotNextClosest = VCount;
		}

		bool Pear;
		if(RTopNextClosest > RTopClosest && RBotNextClosest > RBotClosest) {
			Pear = false;
		} else if (RTopNextClosest < RTopClosest && RBotNextClosest < RBotClosest) {
			Pear = true;
		} else {
			Pear = true;
		}
		for(int I = 0; I < VCount; I ++) {
			int Next = RCountStart + I + 1;
			if(I == VCount - 1) {
				Next -= VCount;
			}
			int Curr = NewStart;
			int Off = Curr + I + Offset;
			// The wrap keeps Off inside the new ring. For example, with 6 vertices, a new ring
			// starting at 6 and an offset of 2, I=5 gives 13, which wraps to 7.
			if(Off >= NCount) {
				Off -= VCount;
			}
			if(Off < Curr) {
				Off += VCount;
			}
			int Off2 = Off + 1;
			if(Off2 >= NCount){
				Off2 -= VCount;
			}
			if(Off < Curr) {
				Off += VCount;
			}
			//Ensure it does not go out of bounds
			NewTris.Add(Off);
			NewTris.Add(RCountStart + I);
			NewTris.Add(Off2);

			NewTris.Add(Off2);
			NewTris.Add(RCountStart + I);
			NewTris.Add(Next);
		}
		return NewTris.ToArray();
	}
	/// <summary>
	/// Each segment adds a start ring and an end ring and stitches them. The start ring is skipped
	/// when the direction is the same as the last segment's, so straight runs reuse the previous
	/// end ring. At least two points are needed to produce any geometry.
	/// </summary>
	public void Generate () {
		MeshFilter M = gameObject.GetComponent<MeshFilter>();
		if(M == null) {
			M = gameObject.AddComponent<MeshFilter>();
		}
		MeshRenderer R = gameObject.GetComponent<MeshRenderer>();
		if(R == null) {
			R = gameObject.AddComponent<MeshRenderer>();
		}
		List<Vector3> Verticies = new List<Vector3>();
		List<int> Triangles = new List<int>();
		List<Vector2> UVs = new List<Vector2>();
		Mesh NewMesh = new Mesh();

		Vector3[] Plane = CreateVerticies();
		
		Vector3 OldUp = Vector3.zero;
		Quaternion OldQuat = Quaternion.identity;
		int CCount = Points.Count;
		
		for (int I = 1; I < CCount; I ++) {
			
			//Move the point slightly to stop overdraw
			//This pushes the next point towards the rotation of the last line
			//Works by projecting the up vector onto the previous rotation
			//And then moving that position two diameters of a half circle further down
			Vector3 Up = (Points[I] - Points[I - 1]).normalized;
			Quaternion LookAt = Quaternion.LookRotation(Up, Vector3.up);
			Vector3 Offset = Vector3.zero;
			//Shorten the line by an edge, thus provding an end to the cylinder
			
			
			if(I > 1) {
				//Angle between the quaternions corresponds with the curvature of the turn in degrees
				float Angle = Mathf.Acos(Quaternion.Dot(LookAt, OldQuat));
				if(!float.IsNaN(Angle)) {
					Angle *= (Diameter / 2);
					Offset = Up * Angle;
				}
				//This hemisphere shortening both cleans up the edges and makes the model more asethetically pleasing
				//and also decreases the need to form more verticies
				
			}
			
			Matrix4x4 M1 = Matrix4x4.TRS(Points[I - 1] + Offset, LookAt, Vector3.one);
			if(Up != OldUp) {
				//This stops a pretty nasty overdraw issue at points with no smoothing
				M1 = Matrix4x4.TRS(Points[I - 1] + Offset, LookAt, Vector3.one);
				foreach(Vector3 V in Plane) {
					Verticies.Add( transform.InverseTransformPoint( M1.MultiplyPoint(V) ) );
				}
			}

			int Iteration = Verticies.Count - Plane.Length * 2;
			int VertStart = Iteration + Plane.Length;
			//Don't run this on the first iteration, or even the first rotation
			//Interpolate between the ends of the cylinder
			if(I > 1 && OldUp != Up) {
				
				// This joins the previous segment's end ring to this start ring across the bend.
				int[] Tris = MatchVerts(ref Verticies,  Plane.Length);
				foreach(int T in Tris) {
					Triangles.Add(T);
				}
			}
			Offset = Vector3.zero;
			if(I < CCount - 1) {
				
				//Look ahead rotation
				Vector3 NextUp = (Points[I + 1] - Points[I]).normalized;
				Quaternion NextLookAt = Quaternion.LookRotation(NextUp);

				//Use LookAt as its pretty much fixed whereas OldQuat is junk
				float Angle = Mathf.Acos(Quaternion.Dot(NextLookAt, LookAt));
				if(!float.IsNaN(Angle)) {
					Angle *= (Diameter / 2);
					Offset = Up * Angle;
				}
			}
			M1 = Matrix4x4.TRS(Points[I] - Offset, LookAt, Vector3.one);
			foreach(Vector3 V in Plane) {
				
				Verticies.Add( transform.InverseTransformPoint( M1.MultiplyPoint(V) ) );
			}
			
			Iteration = Verticies.Count - Plane.Length * 2;
			VertStart = Iteration + Plane.Length;
			
			int[] Tris2 = MatchVerts(ref Verticies,  Plane.Length);
			foreach(int T in Tris2) {
				Triangles.Add(T);
			}

			OldUp = Up;
			OldQuat = LookAt;
		}
		
		NewMesh.name = gameObject.name + " Mesh";
		NewMesh.SetVertices(Verticies);
		NewMesh.SetTriangles(Triangles, 0);
		// UVs is left empty, so the mesh gets no UV data.
		NewMesh.SetUVs(0, UVs);
		NewMesh.RecalculateBounds();
		NewMesh.RecalculateNormals();
		NewMesh.RecalculateTangents();
		M.sharedMesh = NewMesh;
		R.materials = new Material[1]{MaterialToUse};
	}
	void OnDrawGizmos() {
		
		int Total = Points.Count;
		for(int I = 1; I < Total; I ++) {
			Vector3 Up = (Points[I] - Points[I - 1]).normalized;
			Gizmos.color = Color.yellow;
			Gizmos.DrawLine(Points[I - 1], Points[I]);
			Quaternion LookAt = Quaternion.LookRotation(Up);
			Gizmos.color = Color.green;
			Gizmos.DrawLine(Points[I - 1], Points[I - 1] + Up);
			Gizmos.color = Color.red;
			Matrix4x4 M = Matrix4x4.TRS(Points[I - 1], LookAt, Vector3.one);
			Gizmos.DrawLine(M.MultiplyPoint(Vector3.zero), M.MultiplyPoint(Vector3.up));
		}
	}
}
