/*
 * Unity behaviours that pose the parts of a jointed mechanism. ConditionalAnimationSplitter and
 * KinStroke bind to named shared variables through InteractionSystem.Depend, retrying while the
 * binding is null. They react in PropertyUpdated by scrubbing a frozen animation clip or by
 * sliding a target along a direction. HoldAbsoluteAngle and KinLevelOut measure a part's tilt
 * against the horizontal and rotate it by the gap to a requested angle. KinAngleSolver intersects
 * two circles to place a joint and writes the resulting angle into the HoldAbsoluteAngle on the
 * hinged object, whose own Update applies it; several components skip work while their inputs
 * match values cached on an earlier frame.
 */
using UnityEngine;

/// <summary>
/// Picks one of two clips from a condition value and holds that clip at a pose taken from a second
/// shared value.
/// </summary>
public class ConditionalAnimationSplitter : MonoBehaviour, ISharedPropertyUser {
	public AnimationClip AnimOne;
	public AnimationClip AnimTwo;
	public bool Invert;
	public string AnimateProperty;
	public string ConditionProperty;
	/// <summary>
	/// Stays null until Depend returns a binding; Start and Update treat null as the signal to try
	/// binding again, and they fetch Position at the same time.
	/// </summary>
	private SharedVariable Condition;
	private SharedVariable Position;
	public float PlayTwoWhenOver = 100f;
	public float Offset;
	AnimationClip Current;
	/// <summary>
	/// Frame countdown set to 2 after each Play; Update stops all playback on the second Update
	/// after that.
	/// </summary>
	int Pause;
	public void PropertyUpdated(){
	// float.Parse throws on text that is not a number, so the shared value must hold a float.
	float conditionValue = float.Parse(Condition.Value);
	// Strictly greater: with the default 100, a value of 100 picks AnimOne and 100.5 picks
	// AnimTwo.
	if(conditionValue > PlayTwoWhenOver){
	if( Current != AnimTwo){
	if(Current != null){
	// The old clip is stopped only when the choice changes, so a repeated value keeps the current
	// clip.
	GetComponent<Animation>().Stop(Current.name);
	}
	Current = AnimTwo;
	GetComponent<Animation>().Play(Current.name);
	Pause = 2;
	}
	}else{
	if( Current != AnimOne){
	if(Current != null){
	GetComponent<Animation>().Stop(Current.name);
	}
	Current = AnimOne;
	GetComponent<Animation>().Play(Current.name);
	Pause = 2;
	}
	}
	var positionValue = float.Parse(Position.Value);
	// Maps the position into a 0..1 share of its range; e.g. min 0, max 200 and value 50 give
	// 0.25, or 0.75 with Invert. Values outside the range give times below 0 or above 1, and equal
	// Minimum and Maximum give an infinite or NaN time.
	float finalTime = (positionValue - Position.Minimum) / (Position.Maximum - Position.Minimum);
	if(Invert){
	finalTime = 1f - finalTime;
	}
	// Speed 0 freezes the clip, so the shared property alone sets the pose and playback never
	// moves it. Update stops the clip after the pause, so it plays again for the new pose.
	GetComponent<Animation>().Play(Current.name);
	Pause = 2;
	GetComponent<Animation>()[Current.name].speed = 0;
  	GetComponent<Animation>()[Current.name].normalizedTime =finalTime;
	}//end PropUpdated
/// <summary>
/// Start and Update share the same bind-then-apply block; whichever first gets a non-null Condition
/// calls PropertyUpdated once so the pose matches the current values.
/// </summary>
void Start(){
	if(Condition == null){
		Condition = InteractionSystem.Depend(gameObject,this,ConditionProperty);
		Position = InteractionSystem.Depend(gameObject,this,AnimateProperty);
		if(Condition != null){
		PropertyUpdated();
		}
	}
	}
	
	void Update(){
	if(Condition == null){
		Condition = InteractionSystem.Depend(gameObject,this,ConditionProperty);
		Position = InteractionSystem.Depend(gameObject,this,AnimateProperty);
		if(Condition != null){
		PropertyUpdated();
		}
	}
	
	// Counts down the frames before playback is stopped after the last pose was set.
	if(Pause > 0){
	Pause--;
	if(Pause == 0) GetComponent<Animation>().Stop();
	}
	}
}




/// <summary>
/// Rotates the object about its local X axis until the tilt of its forward axis against the
/// horizontal equals Amount plus Offset, with optional sign flips.
/// </summary>
public class HoldAbsoluteAngle : MonoBehaviour {
public enum AxisMode {
xplus,
yplus,
zplus,
xminus,
yminus,
zminus
};
Quaternion Local;
public float Amount;
public float Offset;
public bool Deduct;
public AxisMode ForwardAxis = AxisMode.yplus;
public AxisMode DownAxis = AxisMode.zminus;
 Quaternion Level;
 float YOff;
 /// <summary>
 /// Makes the first Update solve even though the cached parent rotation and Amount may already
 /// match.
 /// </summary>
 bool First = true;
 public bool Inverse;
    /// <summary>
    /// Update returns early while both this and LastAmount are unchanged, so other changes to this
    /// transform are not corrected until one of them changes.
    /// </summary>
    Quaternion LastParentRot = Quaternion.identity;
    float LastAmount;

	void Start() {
	Level = transform.rotation;
	Quaternion inverse = Quaternion.Inverse(transform.parent.rotation);
	YOff = transform.localRotation.y;
	Local = transform.localRotation;
	}
	
		public static Vector3 ProjectVectorOnPlane(Vector3 planeNormal, Vector3 vector) {
		return vector - (Vector3.Dot(vector, planeNormal) * planeNormal);
	}
	
	/// <summary>
	/// Matches only exact unit values, checking z, then y, then x; any other vector, including
	/// (1,0,0), falls back to xplus.
	/// </summary>
	public static AxisMode AxisForVector(Vector3 V){
	AxisMode m = AxisMode.xplus;
	
	if(V.z == 1) return AxisMode.zplus;
	if(V.z == -1) return AxisMode.zminus;
	
	if(V.y == 1) return AxisMode.yplus;
	if(V.y == -1) return AxisMode.yminus;
	
	if(V.x == -1) return AxisMode.xminus;
	
	return m;
	}
	
	Vector3 VectorForAxis(AxisMode M){
	switch(M){
	case AxisMode.xplus:
	return new Vector3(1,0,0);
	case AxisMode.xminus:
	return new Vector3(-1,0,0);
	
	case AxisMode.yplus:
	return new Vector3(0,1,0);
	case AxisMode.yminus:
	return new Vector3(0,-1,0);
	
	case AxisMode.zplus:
	return new Vector3(0,0,1);
	case AxisMode.zminus:
	return new Vector3(0,0,-1);
	}
	
	return new Vector3(0,1,0);
	}
	
	/// <summary>
	/// Draws the triangle Update measures: O one unit along the forward axis, the object origin,
	/// and C, which is O moved to the origin's height. C is computed only for DownAxis zminus;
	/// other modes leave it at the world origin.
	/// </summary>
	void OnDrawGizmosSelected () {
    if(this.enabled == false) return;
    
    Gizmos.color = new Color( 1, 0, 1, 0.5F);
	Vector3 O = transform.TransformPoint(VectorForAxis(ForwardAxis));
	Vector3 B = VectorForAxis(DownAxis);
	
	
  	Gizmos.DrawSphere(O, 0.5F);
  	
  	
    Gizmos.color = new Color( 0, 0, 1, 0.5F);
  	Gizmos.DrawSphere(transform.position, 0.5F);
  	
  	Gizmos.color = new Color( 0, 1, 0, 0.5F);
  	Vector3 C = new Vector3(0,0,0);
  	bool This_Under = false;
  	switch(DownAxis){
  	case AxisMode.zminus:
		C = new Vector3(O.x,transform.position.y,O.z);
 		if(C.y < O.y) This_Under = true;
  		break;
  	}
  	Gizmos.DrawSphere(C, 0.5F);
  	Gizmos.DrawLine(transform.position,C);
  	Gizmos.DrawLine(transform.position,O);
  	Gizmos.DrawLine(C,O);


	}//on gizmos
	
	void Update () {
	// Skips the solve when neither the parent rotation nor Amount changed since the last applied
	// frame.
	if(First == false && transform.parent.rotation == LastParentRot && Amount == LastAmount) return;
	// A NaN Amount is dropped before the cache fields are written, so the next valid value is
	// still compared with the last valid one.
	if(float.IsNaN(Amount)) return;
	
	First = false;
	LastAmount = Amount;
    LastParentRot = transform.parent.rotation;
	
	Vector3 O = transform.TransformPoint( VectorForAxis(ForwardAxis) );
	Vector3 B = VectorForAxis(DownAxis);
	Vector3 C = new Vector3(0,0,0);
  	bool This_Under = false;
  	switch(DownAxis){
  	case AxisMode.zminus:
		// C keeps O's x and z but the origin's y, so the leg from the origin to C is horizontal
		// and O-to-origin is the hypotenuse.
		C = new Vector3(O.x,transform.position.y,O.z);
 		if(C.y < O.y) This_Under = true;
  		break;
  	}
    Vector3 PP = O - transform.position;
    Vector3 AA = C - transform.position;
    float SignedAngle = 0;
    
    // cos(angle) = horizontal leg / hypotenuse; e.g. a forward point 0.6 across and 0.8 up gives
    // acos(0.6) ≈ 53.13 degrees. Acos only yields 0..90 here, so the sign comes from the flags
    // below, and a zero hypotenuse leaves the angle at 0.
    if(PP.magnitude != 0) SignedAngle = Mathf.Acos ( AA.magnitude / PP.magnitude ) * Mathf.Rad2Deg;

	// This_Under is set when O lies above the origin's height, and the angle is then made
	// negative; Deduct flips the sign again.
	if(This_Under) SignedAngle = -SignedAngle;
	if(Deduct) SignedAngle = -SignedAngle;
    
    
    
    float RequestedOut = Amount + Offset;

    if(Inverse) RequestedOut = -RequestedOut;

    // Difference is the turn still needed; e.g. a request of 30 against a measured 53.13 rotates
    // by -23.13 degrees.
    float Difference = RequestedOut - SignedAngle;

	// Differences of exactly 90 or 360 degrees, or under 0.01, leave the rotation as it is.
	if(Mathf.Abs(Difference) == 90 ) return;
	if(Mathf.Abs(Difference) < 0.01) return;
	if(Mathf.Abs(Difference) == 360 ) return;
	
	
	
	// Rotate works in local space by default, so the turn is about the object's own X axis and
	// adds to its current rotation.
	transform.Rotate(new Vector3( Difference,0,0));
	}//end update

}//end script

public partial class KinAngleSolver : MonoBehaviour {

 /// <summary>
 /// Set to this transform in Start and in the gizmo method.
 /// </summary>
 Transform CenterPoint;
 public Transform HingePointLocal;
 public Transform HingePointRemote;
 public Transform HingedObject;
 /// <summary>
 /// Distance from this object to HingePointLocal, measured once in Start.
 /// </summary>
 float Radius;
 /// <summary>
 /// Distance between the two hinge points, measured once in Start; Update uses it as the smallest
 /// reach.
 /// </summary>
 float HingeRadius;
 public Transform DebugSphere;
 /// <summary>
 /// The HoldAbsoluteAngle on HingedObject; Update sets its Amount instead of rotating HingedObject
 /// itself.
 /// </summary>
 HoldAbsoluteAngle Holder;
 bool First = true;
 public float OffsetA = 270f;
 public float OffsetB = 180f;

	void Start(){
	Holder = HingedObject.gameObject.GetComponent<HoldAbsoluteAngle>();
	
	CenterPoint = transform;
	
	Radius = (CenterPoint.position - HingePointLocal.position).magnitude;
	HingeRadius = (HingePointRemote.position - HingePointLocal.position).magnitude;
	}
	
	void OnDrawGizmosSelected () {
	
	if(this.enabled == false) return;
    CenterPoint = transform;
    float Radius;
    float HingeRadius;
    
    // The locals are named the other way round from the fields: local Radius is the hinge-to-hinge
    // length and local HingeRadius is the centre-to-local-hinge length. Once Start has run, the
    // stored fields replace these edit-time measures.
    Radius = (HingePointRemote.position  - HingePointLocal.position).magnitude;
    HingeRadius = (CenterPoint.position - HingePointLocal.position).magnitude;
    
    if(this.HingeRadius != 0) Radius = this.HingeRadius;
    if(this.Radius != 0) HingeRadius = this.Radius;

	//Find distance between angle and hinged point
	float Dist = (HingePointRemote.position - transform.position).magnitude;
	
	//We adjust the ring of attachment
	float Left;
	
	Left = Dist - HingeRadius;
	
	//if the hinned thing is the same size as the tubes, we dont want it to attach
	
	if(Left < Radius) Left = Radius;
	if(Dist + Left < this.Radius) Left = (this.Radius - Dist) * 1.02f;
    
	Gizmos.color = new Color( 1, 1, 0, 1F);
	Gizmos.DrawLine(CenterPoint.position,transform.position);
	
	Gizmos.color = new Color( 1, 0, 1, 1F);
	Gizmos.DrawRay(new Ray(HingePointRemote.position,(CenterPoint.position - transform.position).normalized * Left));
	
    Gizmos.color = new Color( 1, 1, 1, 0.2F);
  	Gizmos.DrawWireSphere(CenterPoint.position, HingeRadius);
  	Gizmos.color = new Color( 1, 1, 1, 0.2F);
  	Gizmos.DrawWireSphere(HingePointRemote.position, Left);

    Gizmos.color = new Color( 1, 0, 0, 0.2F);
  	Gizmos.DrawSphere(HingePointLocal.position, 0.5F);
  	
  	Gizmos.color = new Color( 0, 0, 1, 0.2F);
  	Gizmos.DrawSphere(HingePointRemote.position, 0.5F);

//TANGENT
Vector2 Largest = new Vector2(0,0);
Tangents Found;
Found = new Tangents();
  	
  	
 Vector3 MyAngleFrom = transform.InverseTransformPoint(CenterPoint.position);
Vector3 MyAngleTo = transform.InverseTransformPoint(HingePointRemote.position);
		int ret = FindCircleCircleIntersections(	
			MyAngleFrom.y,
			MyAngleFrom.z,
			HingeRadius,
			MyAngleTo.y,
			MyAngleTo.z,
			Left,
			out Found.V1,
			out Found.V2
			);		
		if(ret > 0){
		if(Found.V1.x > Found.V2.x){
		Largest = Found.V1;
		}else{
		Largest = Found.V2;
		}
		Gizmos.color = new Color( 1, 0, 1, 0.5F);
		Gizmos.DrawSphere(transform.TransformPoint(new Vector3( 0 , Largest.x , Largest.y )), 0.5F);
		}


	}//gizmos
	
    /// <summary>
    /// Holds the two 2D results returned through the out parameters of the circle intersection.
    /// </summary>
    struct Tangents {
        public Vector2 V1;
        public Vector2 V2;
    }
    
    Tangents GetTangentPoints(float LL){
    
	Vector2 toTarget = CenterPoint.position - transform.position;
	float dist = toTarget.magnitude;
	
	// a is the distance from the first centre to the chord joining the two intersections, and b is
	// half that chord, as in the usual two-circle construction.
	float a = (Radius * Radius - LL * LL + dist * dist) / (2.0f * dist);
	
    float b = Mathf.Sqrt(Radius * Radius - a * a);
    
    Debug.Log(dist + " / " + Radius + " / " + a + " / " + b);
    
    Vector2 P = new Vector2(CenterPoint.position.x + a * (CenterPoint.position.x - transform.position.x) / dist, CenterPoint.position.z + a * (CenterPoint.position.z - transform.position.z) / dist);
    
    Tangents result = new Tangents();
    
    result.V1 = new Vector2(P.x + b * (transform.position.x - CenterPoint.position.x) / dist, P.y - b * (transform.position.x - CenterPoint.position.x) / dist);
    result.V2 = new Vector2(P.x - b * (transform.position.x - CenterPoint.position.x) / dist, P.y + b * (transform.position.x - CenterPoint.position.x) / dist);
	
	return result;
	}//end tangents
	
	float LastLineLength;
	Vector3 LastRemote;
	void Update () {
	
	
	float Dist = (HingePointRemote.position - transform.position).magnitude;

	//We adjust the ring of attachment
	float Left;
	
	// Left is the reach around the remote hinge: what remains after Radius, kept above
	// HingeRadius. E.g. Radius 3 and HingeRadius 1 with Dist 5 give Left 2, while Dist 3.5 gives
	// 0.5, which is raised to 1.1.
	Left = Dist - Radius;
	
	//if the hinned thing is the same size as the tubes, we dont want it to attach
	
	if(Left <= HingeRadius) Left = HingeRadius + 0.1f;
	// If the remote hinge sits so close that its Left circle lies inside the Radius circle, Left
	// grows to 1% past the gap so the circles can meet; e.g. Radius 3, Dist 0.5 and Left 1.1
	// become 2.525.
	if(Dist + Left < Radius) Left = (Radius - Dist) * 1.01f;
	
	// The solve runs again only when the reach length or the remote hinge's offset changes.
	if(First == false &&  Left == LastLineLength && HingePointRemote.position - transform.position == LastRemote) return;
	First = false;
	LastLineLength = Left;
	LastRemote = HingePointRemote.position - transform.position;
	
	
	
	// The rotation is reset before converting to local space, so the solve measures from the
	// unrotated pose and the final localRotation assignment sets the whole angle instead of adding
	// to the last one.
	transform.localRotation = Quaternion.identity;
	Vector2 Largest = new Vector2(0,0);
	Tangents Found;
	Found = new Tangents();
	Vector3 MyAngleFrom = transform.InverseTransformPoint(CenterPoint.position);
	Vector3 MyAngleTo = transform.InverseTransformPoint(HingePointRemote.position);
		// Arguments are the local y, z and radius of each circle: Radius around this object's
		// centre and Left around the remote hinge. If ret is not positive, Largest stays (0,0).
		int ret = FindCircleCircleIntersections(	
			MyAngleFrom.y,
			MyAngleFrom.z,
			Radius,
			MyAngleTo.y,
			MyAngleTo.z,
			Left,	
			out Found.V1,
			out Found.V2
			);		
		if(ret > 0){
		// Of the two results, the one with the larger local y is kept, so the same side is chosen
		// each frame.
		if(Found.V1.x > Found.V2.x){
		Largest = Found.V1;
		}else{
		Largest = Found.V2;
		}		
		}
		
			Vector3 V = new Vector3(0,Largest.x,Largest.y);
		Vector3 WorldV = transform.TransformPoint(V);
		Vector3 TargetEuler;
		
		TargetEuler = HingedObject.rotation.eulerAngles;
		
		// CC runs from the chosen joint point to the remote hinge. E.g. a z share of 0.5 gives
		// -30, and -(90 - (-30)) = -120 goes to Holder; a zero-length CC gives NaN, which
		// HoldAbsoluteAngle ignores.
		Vector3 CC = transform.InverseTransformPoint(HingePointRemote.position) - V;
		float Angled = -Mathf.Rad2Deg * Mathf.Asin(CC.z / CC.magnitude);
		
		
		Vector3 HFwd = HingedObject.TransformDirection(HingedObject.right);
		
		Angled = -(90 - Angled); 
		
		
		
		 Holder.Amount = Angled;
		 
		 // CC is reused for the joint point itself, so the next angle is that point's elevation
		 // about local X; a zero vector, as when no intersection was found, returns here.
		 CC = V; //Local Coordinate
		 
		 
		 
		
		if(CC.magnitude == 0) return;
		Angled = Mathf.Rad2Deg * Mathf.Asin(CC.z / CC.magnitude);
		
		if(Angled == float.NaN) return;
		if(OffsetB == float.NaN) return;
		// OffsetB, 180 by default, is added before the angle becomes this object's local X
		// rotation.
		transform.localRotation = Quaternion.Euler(Angled + OffsetB , 0, 0);
		if(DebugSphere != null) DebugSphere.position = WorldV;
	}
}//end script

/// <summary>
/// Turns OtherObject about its local Y toward the point at distance Radius from this object in the
/// direction of HingePointOther.
/// </summary>
public class KinElbowSolver : MonoBehaviour {

	public Transform HingePointLocal;
	public Transform HingePointOther;
	public Transform OtherObject;
	public float Offset = 70f;
	float Radius;
	
	Quaternion LastRot;
	

	void OnDrawGizmosSelected() {
    Radius = (transform.position - HingePointLocal.position).magnitude;

    Vector3 HingePoint = HingePointOther.position;
    
    Vector3 Looking = transform.position - HingePoint;
    float Dist = Looking.magnitude;
    
    HingePoint = transform.position - Looking.normalized * Radius;
    
    // Red when the other hinge lies beyond reach, yellow when inside it, green when exactly on it.
    if(Dist > Radius) Gizmos.color = new Color( 1, 0, 0, 0.5F);
	if(Dist < Radius) Gizmos.color = new Color( 1, 1, 0, 0.5F);
	if(Dist == Radius) Gizmos.color = new Color( 0, 1, 0, 0.5F);
	
   	Gizmos.DrawSphere(HingePoint , 0.5F);
    Gizmos.DrawSphere(OtherObject.transform.position , 0.25F);
	Gizmos.DrawLine(OtherObject.transform.position , HingePoint);

	}//end gizmos

	void Start(){
	Radius = (transform.position - HingePointLocal.position).magnitude;
	LastRot = transform.localRotation;
	}

	void Update () {
    Vector3 HingePoint = HingePointOther.position;
    
    //If the angles are basically the same
    Vector3 Looking = HingePointLocal.position - HingePointOther.position;
    	
    // Returns while the two hinge points are within about 0.22 units of each other (0.05 squared
    // distance).
    if( Looking.sqrMagnitude < 0.05F ) return;
    
    Looking = transform.position - HingePoint;
    float Dist = Looking.magnitude;
    
	
	if(Dist > Radius){
		HingePoint = transform.position - Looking.normalized * Radius;
	}
	
	if(Dist < Radius){
		HingePoint = transform.position - Looking.normalized * Radius;
	}
	
	// Only an exact match of distance and Radius returns here; any other distance moves the hinge
	// point onto the circle of radius Radius.
	if(Dist == Radius) return;
	
		LastRot = transform.localRotation;
		
		Vector2 Diff;
		
		Vector3 Local = OtherObject.transform.right;
		
		// Both points are flattened to x = 0, so Looking compares the right vector with that
		// vector turned once more by OtherObject's rotation, in the Y-Z plane.
		Vector3 VT = OtherObject.transform.position + OtherObject.transform.rotation * Local;
		Vector3 PT = OtherObject.transform.position + Local;

		VT.x = 0;
		PT.x = 0;
		
		Looking = PT- VT;
		float Angled = Mathf.Asin(Looking.z / Looking.magnitude) * Mathf.Rad2Deg;
		
		//Just so we avoid 90 if it is under
		if(Looking.y < 0) Angled = -Angled;
		
		// Results outside -90..90 reset to 0; e.g. Angled 30 gives -60, while Angled -30 gives
		// -120, which becomes 0.
		float Expected = Angled - 90;
		
		if(Expected > 90) Expected = 0;
		if(Expected < -90) Expected = 0;
	
		
			Diff = new Vector2(HingePoint.y , HingePoint.z) - new Vector2( OtherObject.transform.position.y , OtherObject.transform.position.z );
	// Acos of the z share gives the angle between the direction from OtherObject to the hinge
	// point and world +Z in the Y-Z plane, 0 to 180; a zero Diff gives NaN.
	float Angle2 = Mathf.Rad2Deg * Mathf.Acos( (Diff.y/Diff.magnitude) );
	
	Expected += Angle2;
		
		// Rotates about local Y by the negated sum each time it runs, so the turn is relative to
		// the current pose.
		OtherObject.transform.Rotate(new Vector3(0, -Expected , 0 ));
	}//end update
	
	
	
    struct Tangents {
        public Vector2 V1;
        public Vector2 V2;
    }
}//end script


/// <summary>
/// Aims this object and Link at one intersection of two circles in this object's local X-Z plane:
/// radius C around RotatingPoint's parent and radius R around this object's origin.
/// </summary>
public class KinJointSolver2 : MonoBehaviour { 
	public Transform LocalPoint;
	public Transform RotatingPoint;
	public GameObject Link;
	float CircleRadius;
	void Start(){
	CircleRadius = (RotatingPoint.position - RotatingPoint.parent.position).magnitude;
	}
	Vector3 LastRL;
	Vector3 LastCL;
	void OnDrawGizmos(){
		Vector3 BP = transform.InverseTransformPoint(RotatingPoint.position);
		Vector3 CP= transform.InverseTransformPoint(RotatingPoint.parent.position);
		Vector3 PCP = new Vector3(0,0,0);
		
		float C; // Center Point
		float R; // The small Radius
		
		C = (BP-CP).magnitude;
		R = LocalPoint.transform.localPosition.magnitude;
		
 		float D = (PCP-CP).magnitude;
 		 	
 		 	if(D > C + R) R = D - C;
 		 	if(D < C - R) R += (C-R) - D ;
		
		float newdist = (R*R - C*C + D*D) / (2 * D);
		float height = Mathf.Sqrt(R*R - newdist*newdist);

		    Gizmos.color = Color.blue;
		    Gizmos.DrawWireSphere(transform.TransformPoint(CP),C);
		    Gizmos.color = Color.red;
		    Gizmos.DrawWireSphere(transform.TransformPoint(PCP),R);

		    Vector2 P = new Vector2(PCP.x + newdist * (CP.x - PCP.x) / D, PCP.z + newdist * (CP.z - PCP.z) / D);
		    Vector2 V1 = new Vector2(P.x - height * (CP.z - PCP.z) / D,P.y + height * (CP.x - PCP.x) / D);

		    Gizmos.color = Color.green;
		 
		    Gizmos.color = new Color( 0, 1, 0, 0.8f);
	  	Gizmos.DrawSphere(transform.TransformPoint(new Vector3( V1.x , 0 , V1.y )), 0.5F);
		}
	void Update () {
	// Re-solves only when RotatingPoint or LocalPoint has moved since the last solve.
	if(RotatingPoint.position == LastRL && LocalPoint.position == LastCL) return;
	LastRL = RotatingPoint.position;
	LastCL = LocalPoint.position;
	
	Vector3 BP = transform.InverseTransformPoint(RotatingPoint.position);
	Vector3 CP= transform.InverseTransformPoint(RotatingPoint.parent.position);
	
	Vector3 PCP = new Vector3(0,0,0);
	
	float C; // Center Point
	float R; // The small Radius
	
	C = (BP-CP).magnitude;
	R = LocalPoint.transform.localPosition.magnitude;
	
	float D = (PCP-CP).magnitude;
	
	// R is changed so the circles touch or cross: too far apart gives R = D - C (D 10, C 4, R 3
	// gives 6); a centre too deep inside adds the shortfall (C 5, R 1, D 2 gives 3).
	if(D > C + R) R = D - C;
	if(D < C - R) R += (C-R) - D ;



	// newdist is how far the chord lies along the line from the origin to the centre, and height
	// is half the chord; e.g. R 5, C 5, D 6 give 3 and 4. D of 0 divides by zero.
	float newdist = (R*R - C*C + D*D) / (2 * D);
	float height = Mathf.Sqrt(R*R - newdist*newdist);

	    Vector2 P = new Vector2(PCP.x + newdist * (CP.x - PCP.x) / D, PCP.z + newdist * (CP.z - PCP.z) / D);
	    // V1 is always offset along (-dz, dx) from that line, so the same one of the two
	    // intersections is used every time.
	    Vector2 V1 = new Vector2(P.x - height * (CP.z - PCP.z) / D,P.y + height * (CP.x - PCP.x) / D);

	    // LookAt points local Z at the point, and the 90-degree turn about Y then leaves local -X
	    // facing it.
	    transform.LookAt( transform.TransformPoint(new Vector3( V1.x , 0 , V1.y )) ,transform.up);
	    transform.Rotate(0, 90, 0);
	    
	    // The target is recomputed through this transform after it has just been turned, so Link
	    // aims from the new frame.
	    Link.transform.LookAt( transform.TransformPoint(new Vector3( V1.x , 0 , V1.y )) ,transform.up); 
	    Link.transform.Rotate(0, 90, 0);
	}//update 
}//script

/// <summary>
/// Rotates the object about its local Y until the signed tilt of its -X axis against the
/// horizontal, folded by which side forward faces, equals Amount plus Offset.
/// </summary>
public class KinLevelOut : MonoBehaviour {
 Quaternion Local;
public float Amount;
public float Offset;
 Quaternion Level;
 float YOff;
 public bool Inverse;
    Quaternion LastParentRot = Quaternion.identity;

	void Start() {
	Level = transform.rotation;
	Quaternion inverse = Quaternion.Inverse(transform.parent.rotation);
	YOff = transform.localRotation.y;
	Local = transform.localRotation;
	}
	
	public static Vector3 ProjectVectorOnPlane(Vector3 planeNormal, Vector3 vector) {
		return vector - (Vector3.Dot(vector, planeNormal) * planeNormal);
	}
	void OnDrawGizmos () {
	  	
    Gizmos.color = new Color( 1, 0, 1, 0.5F);
	Vector3 O = transform.position - transform.right;
  	Gizmos.DrawSphere(O, 0.5F);
  	
  	
    Gizmos.color = new Color( 0, 0, 1, 0.5F);
  	Gizmos.DrawSphere(transform.position, 0.5F);
  	
  	Gizmos.color = new Color( 0, 1, 0, 0.5F);
  	Vector3 C = new Vector3(O.x,transform.position.y,O.z);
  	Gizmos.DrawSphere(C, 0.5F);
    Gizmos.color = new Color( 0, 1, 1, 0.5F);
  	{
	  	Vector3 ZP = transform.position - transform.forward;
	  	Gizmos.DrawSphere(ZP, 0.8F);

	}
	}//end gizmos

	void Update () {
	// Re-solves only when the parent rotation changes; a new Amount alone waits for that.
	if(transform.parent.rotation == LastParentRot) return;
	LastParentRot = transform.parent.rotation;
	
	
	Vector3 O = transform.position - transform.right;
  	Vector3 C = new Vector3(O.x,transform.position.y,O.z);
    
    Vector3 PP = O - transform.position;
    Vector3 AA = C - transform.position;
    
    // Same right-triangle measure as HoldAbsoluteAngle, using the point one unit along -right; the
    // angle turns negative when that point is at or below the origin's height.
    float Angled = Mathf.Acos ( AA.magnitude / PP.magnitude ) * Mathf.Rad2Deg;
	
	
	if(O.y <= C.y) Angled = -Angled;
	
	Vector3 Z;
	Z = transform.forward;
	Z.x = Z.x * (O.x - transform.position.x) ;
	Z.z = Z.z * (O.z - transform.position.z) ;
	
	float Side = Z.x + Z.z;
	string SideText = "Positive";
	if(Side < 0){ SideText = "Negative";}
	
	
	
	// A positive angle on the negative side becomes 180 - angle (30 becomes 150); a negative angle
	// on the positive side becomes -180 - angle (-30 becomes -150).
	if(Side < 0 && Angled > 0 ) Angled = 180 - Angled;
	if(Side > 0 && Angled < 0 ) Angled = -180 - Angled;
	
	
 
    
    float RequestedOut = Amount + Offset;
    // Requests above 180 wrap to negative, e.g. 200 becomes -160; values below -180 are not
    // wrapped.
    if(Mathf.Abs( RequestedOut )>180 && RequestedOut > 0) RequestedOut = -180 + (RequestedOut - 180);
    if(Inverse) RequestedOut = -RequestedOut;
    float Difference = RequestedOut - Angled;
	if(Mathf.Abs(Difference) < 0.01) return;;
	if( Mathf.Abs(Difference) == 360) return;

  	transform.Rotate(new Vector3(0 , -Difference, 0));
	}//end update
}//end script



/// <summary>
/// Each frame LookAt resets the rotation toward Target with world up, then Offset is added as a
/// local Euler turn, so the offset never builds up over frames.
/// </summary>
public class KinPointTowards : MonoBehaviour {
public GameObject Target;
public Vector3 Offset;
	void Start(){
	}
	void Update(){
	transform.LookAt(Target.transform,Vector3.up);
	transform.Rotate(Offset);
	}
}

/// <summary>
/// Scales one local axis in proportion to the current distance to Target.
/// </summary>
public class KinStretchTowards : MonoBehaviour {
public enum StretchAxis {
XAxis,
YAxis,
ZAxis
};
public StretchAxis Axis;
public GameObject Target;
float InitialScale = 1;
float InitialLength;
  float InitialDistance;
  
void Start(){
	if(Axis == StretchAxis.XAxis) InitialLength = transform.localScale.x;
	if(Axis == StretchAxis.YAxis) InitialLength = transform.localScale.y;
	if(Axis == StretchAxis.ZAxis) InitialLength = transform.localScale.z;
	InitialDistance =( transform.position - Target.transform.position).magnitude;

	}
	float LastDiff;
	void Update () {

	if(Target == null) return;
	Vector3 V = transform.position - Target.transform.position;
	float Diffs = V.magnitude;
	// Skips when the distance is exactly unchanged; LastDiff starts at 0, so a target at zero
	// distance on the first frame is skipped.
	if(Diffs == LastDiff) return;
	LastDiff = Diffs;
	
	// Keeps the starting ratio of length to distance: a start scale of 2 at distance 4, now at
	// distance 6, gives 6 / (4 / 2) = 3.
	float Distance = Diffs / (InitialDistance / InitialLength);
  	// The two other axes are set to 1 rather than to their starting values.
  	if(Axis == StretchAxis.XAxis) transform.localScale = new Vector3(Distance,InitialScale,InitialScale);
	if(Axis == StretchAxis.YAxis) transform.localScale = new Vector3(InitialScale,Distance,InitialScale);
	if(Axis == StretchAxis.ZAxis) transform.localScale = new Vector3(InitialScale,InitialScale,Distance);

}

}

/// <summary>
/// Moves Target away from its starting local position by a shared value scaled along a direction.
/// </summary>
public class KinStroke : MonoBehaviour, ISharedPropertyUser {
	
	public GameObject Target;
	public bool Invert;
	public Vector3 Direction = new Vector3(1F , 0F, 0);
	public float Scale = 0.001F;
	public string PropName = string.Empty;
        /// <summary>
        /// Null until Depend returns a binding; Update retries each frame but, unlike Start, does
        /// not apply the value when the binding appears.
        /// </summary>
        SharedVariable Prop;
	Vector3 InitialLocal;

	void Start () {

InitialLocal = Target.transform.localPosition;
	
	if(Prop == null){
		Prop = InteractionSystem.Depend(gameObject,this, PropName);
		if(Prop != null) PropertyUpdated();
	}

    }
	
	void Update () {
	if(Prop == null){
		Prop = InteractionSystem.Depend(gameObject,this, PropName);
	}
    }
	
	public void PropertyUpdated(){
		// A value of exactly "^" is ignored; any other text that is not a number makes float.Parse
		// throw.
		if(Prop.Value == "^"){
			return;
		}
		float Value = float.Parse(Prop.Value);
		// Invert measures from Maximum: a Maximum of 100 and a value of 30 give 70.
		if(Invert) Value = Prop.Maximum - Value;
		// The position is reset to the start pose first, so offsets never build up across updates.
		Target.transform.localPosition = InitialLocal;
		// Direction is taken in this object's frame, normalized and negated; e.g. a value of 500
		// with Scale 0.001 moves Target 0.5 world units against the world-space Direction.
		Vector3 NormalizedDirection = -transform.TransformVector(Direction).normalized;
		NormalizedDirection *= Value * Scale;
		Target.transform.position = Target.transform.position + NormalizedDirection;
	}
}
