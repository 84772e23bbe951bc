using UnityEngine;

/// <summary>
/// Camera script on Camera.main: each frame places the camera _distance away from the target,
/// looking at it from _y degrees above the horizon.
/// </summary>
public class OrbitCamera : MonoBehaviour
{
	public Transform target;
	public float _y;
	public float _distance = 200.0f;

	public float GetZoom()
	{
		return _distance;
	}

	public void SetZoom(float inDistance)
	{
		_distance = inDistance;
	}

	void LateUpdate()
	{
		Vector3 center = target ? target.position : Vector3.zero;
		Quaternion rotation = Quaternion.Euler(_y, 0.0f, 0.0f);
		transform.rotation = rotation;
		transform.position = center + rotation * new Vector3(0.0f, 0.0f, -_distance);
	}
}
