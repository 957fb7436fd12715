/*
 * Static math helpers with no shared state, each working only on the Unity vectors, rotations or
 * mesh data passed in.
 */
using UnityEngine;
using System;

public static class Geometry {

	public static float SqrDistanceToRay (Ray ray, Vector3 point) {
		// The cross product's length is the point's distance to the ray's infinite line, including
		// behind the origin, because Ray keeps its direction normalized. The squared form skips
		// the square root.
		return Vector3.Cross (ray.direction, point - ray.origin).sqrMagnitude;
	}

	public static float DistanceToRay(Ray ray, Vector3 point){
		return Vector3.Cross (ray.direction, point - ray.origin).magnitude;
	}
	
	public static Vector3 EulerAnglesToHumanAngles(Vector3 euler){
		// Angles above 180 map to negatives, so 350 becomes -10.
		if(euler.x > 180f) euler.x -= 360f;
		if(euler.y > 180f) euler.y -= 360f;
		if(euler.z > 180f) euler.z -= 360f;
		
		return euler;
	}
	
	public static float EulerAngleToHumanAngle(float eulerAngle){
		if(eulerAngle > 180f) eulerAngle -= 360f;

		return eulerAngle;
	}
	

	public static Vector3 AngleToVector3Normalized(float angle, Vector3 whatAxis, Vector3 zeroAngleVector3) {
		return (Quaternion.AngleAxis(angle, whatAxis) * zeroAngleVector3).normalized;
	}

	public static Vector3 AngleToVector3(float angle, Vector3 whatAxis, Vector3 zeroAngleVector3) {
		return Quaternion.AngleAxis(angle, whatAxis) * zeroAngleVector3;
	}

	public static Vector3 RandomPointOnMesh(Mesh mesh){

		// Every triangle is equally likely, whatever its area.
		int randomTri = UnityEngine.Random.Range(0, mesh.triangles.Length/3);

		// 2. Get the vertices of the triangle		
		Vector3 vert0 = mesh.vertices[mesh.triangles[ randomTri * 3 ]];
		Vector3 vert1 = mesh.vertices[mesh.triangles[randomTri * 3 + 1]];
		Vector3 vert2 = mesh.vertices[mesh.triangles[randomTri * 3 + 2]];
						
		Vector3 randomPointOnMesh;
		
		Vector3 edgeVec0 = vert1 - vert0;
		Vector3 edgeVec1 = vert2 - vert0;

		// The point is vert0 + a*edgeVec1 + b*edgeVec0 with a and b in 0.1..0.9. It lies inside
		// the triangle only when a + b is at most 1.
		randomPointOnMesh = vert0 + edgeVec1*UnityEngine.Random.Range(0.10f, 0.90f) + edgeVec0*UnityEngine.Random.Range(0.1f, 0.9f);
		
		
		Vector3 edgeVec2 = vert1 - vert2;
		
		Vector3 vec2NewPos = randomPointOnMesh - vert2;
		Vector3 vec2OrigPos = vert0 - vert2;
		
		// A point on vert0's side of edge vert2-vert1 gives equal normalized crosses, a difference
		// of 0. The far side flips one, giving a squared difference of 4, so 0.5 separates the two
		// cases.
		Vector3 cross1 = Vector3.Cross(edgeVec2, vec2NewPos).normalized;
		Vector3 cross2 = Vector3.Cross(edgeVec2, vec2OrigPos).normalized;
		
		
		
		// Not in triangle: if the sqr distance between the normalized cross products is greater than some value
		if ((cross1 - cross2).sqrMagnitude >= 0.5){
			// Then it has the go inside the triangle somehow

			Vector3 vertMiddle = vert2 + edgeVec2*0.5f;
			
			Vector3 vertMiddleToTargetVert = randomPointOnMesh - vertMiddle;
			
			// Reflecting through the edge midpoint turns each coefficient c into 1 - c, so a sum
			// above 1 drops below 1. For example, 0.8 and 0.6 become 0.2 and 0.4.
			Vector3 vertMiddleToNewRandomPos = vertMiddle - vertMiddleToTargetVert;
			
			randomPointOnMesh = vertMiddleToNewRandomPos;
		}
		
		return randomPointOnMesh;
	}
}
