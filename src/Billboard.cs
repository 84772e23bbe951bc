/*
 * Each frame, turns this object to face the same way as the main camera, so it stays parallel to
 * the screen instead of pointing at the camera's position.
 */
using UnityEngine;

//==========================================================================
//
//  * The class used on camera.
//
//==========================================================================
public class Billboard : MonoBehaviour 
{
	//----------------------------
	// Value.
	//----------------------------
	public Camera m_Camera;

	//----------------------------
	// Function.
	//----------------------------
	void Start()
	{
		// Any camera set in the inspector is replaced, so Update relies on Camera.main existing.
		m_Camera = Camera.main;
	}

	void Update()
	{
		transform.LookAt( transform.position + m_Camera.transform.rotation * Vector3.forward,
			m_Camera.transform.rotation * Vector3.up);
	}
}
