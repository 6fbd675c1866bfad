using UnityEngine;

public static class TransformExtensions {
	// moves the transform to a world depth, keeping its x and y
	public static void SetPositionZ(this Transform trans, float z) {
		Vector3 pos = trans.position;
		pos.z = z;
		trans.position = pos;
	}
}
