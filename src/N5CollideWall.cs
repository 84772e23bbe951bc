/*
 * Keeps slow rigidbodies from creeping along a wall: on each collision, a body whose speed along z
 * is below a threshold gets one extra unit of z speed in its current direction. The threshold
 * switches to a larger value while the EVENT_UNIT_SPEEDUP broadcast has turned speed-up on.
 */
using UnityEngine;

public class N5CollideWall : MonoBehaviour 
{
	bool speedup = false;
	float checkValue = 0;
	float checkValueSpeedup = 0;
	
	//-----------------------------------------------------
	// AWAKE
	//-----------------------------------------------------
	void Awake()
	{
		// EVENT_UNIT_SPEEDUP below has the same name as the event registered here, and OnDestroy
		// removes the registration.
		LsEventListener.AddListener("EVENT_UNIT_SPEEDUP" , this);
		
		checkValue = 3.25f;
		
		// Reads N5Config.Static, so the config component must already be awake. With the default
		// ratio of 3, this is 3.25 * 3 = 9.75.
		checkValueSpeedup = 3.25f * N5Config.Static.speedIncreaseRatio;
	}
	
	//-----------------------------------------------------
	// ON_DESTROY
	//-----------------------------------------------------
	void OnDestroy()
	{
		LsEventListener.RemoveListener(this);
	}
	
	//-----------------------------------------------------
	// EVENT_UNIT_SPEEDUP
	//-----------------------------------------------------
	void EVENT_UNIT_SPEEDUP(bool inEnable)
	{
		speedup = inEnable;
	}
	
	//-----------------------------------------------------
	// ON_COLLISION_ENTER
	//-----------------------------------------------------
	void OnCollisionEnter(Collision inCollider)
	{
		Vector3 temp = inCollider.rigidbody.velocity;
		// Example: z = 2 is under 3.25 and becomes 3. z = 5 is left alone normally but becomes 6
		// while speed-up is on, since 5 < 9.75. A z of exactly 0 passes the test but stays 0,
		// because neither branch runs.
		if(Mathf.Abs(temp.z) < (speedup ? checkValueSpeedup : checkValue) )
		{
			if(temp.z > 0)
			{
				temp.z += 1;
			}
			else if(temp.z < 0)
			{
				temp.z -= 1;
			}
			
			inCollider.rigidbody.velocity = temp;
		}
	}
}
