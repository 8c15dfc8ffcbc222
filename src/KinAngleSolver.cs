using UnityEngine;

public partial class KinAngleSolver {

	// Where the circle (cx0, cy0, radius0) meets the circle (cx1, cy1, radius1): returns how many
	// points there are (0, 1 or 2) and writes them; the missing ones are NaN.
	int FindCircleCircleIntersections(float cx0, float cy0, float radius0, float cx1, float cy1, float radius1, out Vector2 intersection1, out Vector2 intersection2){
	float dx = cx0 - cx1;
	float dy = cy0 - cy1;
	float dist = Mathf.Sqrt(dx * dx + dy * dy);
	intersection1 = new Vector2(float.NaN, float.NaN);
	intersection2 = new Vector2(float.NaN, float.NaN);
	if(dist > radius0 + radius1 || dist < Mathf.Abs(radius0 - radius1) || dist == 0) return 0;

	float a = (radius0 * radius0 - radius1 * radius1 + dist * dist) / (2 * dist);
	float h = Mathf.Sqrt(Mathf.Max(0, radius0 * radius0 - a * a));
	float cx2 = cx0 + a * (cx1 - cx0) / dist;
	float cy2 = cy0 + a * (cy1 - cy0) / dist;
	intersection1 = new Vector2(cx2 + h * (cy1 - cy0) / dist, cy2 - h * (cx1 - cx0) / dist);
	intersection2 = new Vector2(cx2 - h * (cy1 - cy0) / dist, cy2 + h * (cx1 - cx0) / dist);
	if(dist == radius0 + radius1) return 1;
	return 2;
	}
}
