/*
 * Plays a short debris burst from a pooled object. Awake records the starting local pose of each
 * listed rigidbody. Crash snaps every piece back to that pose and throws it with random velocity
 * and spin. Update hands the whole object back to LsObjectPool once more than a second has passed.
 * Calling Crash restarts that timer, so a reused instance starts from the same arrangement each
 * time.
 */
using UnityEngine;
using System;

public class N5Crash : MonoBehaviour
{
	public Rigidbody[] arrayRigidBody;
	
	private Quaternion[] arrayOriginLocalRotate;
	private Vector3[] arrayOriginLocalPosition;
	
	private float elapsedTime = 0;
	
	//-----------------------------------------------------
	// AWAKE
	//-----------------------------------------------------
	void Awake()
	{
		// Both arrays are indexed in step with arrayRigidBody, so that array must keep its length
		// after Awake.
		arrayOriginLocalPosition = new Vector3[arrayRigidBody.Length];
		arrayOriginLocalRotate = new Quaternion[arrayRigidBody.Length];
		for(int i=0; i<arrayRigidBody.Length; i++)
		{
			arrayOriginLocalPosition[i] = arrayRigidBody[i].transform.localPosition;
			arrayOriginLocalRotate[i] = arrayRigidBody[i].transform.localRotation;
		}
	}
	
	//-----------------------------------------------------
	// ON_ENABLE
	//-----------------------------------------------------
	void OnEnable()
	{
	}
	
	//-----------------------------------------------------
	// UPDATE
	//-----------------------------------------------------
	void Update()
	{
		elapsedTime += Time.deltaTime;
		
		// The test is strictly greater than one second, and elapsedTime is reset only by Crash.
		if(elapsedTime > 1.0f)
		{
			LsObjectPool.Static.Return(gameObject);	
		}
	}
	
	//-----------------------------------------------------
	// CRASH
	//-----------------------------------------------------
	public void Crash(Vector3 inImpactVector)
	{
		float force = 5;
		float torque = 640;
		
		elapsedTime = 0;
		
		for(int i=0; i<arrayRigidBody.Length; i++)
		{
			arrayRigidBody[i].transform.localPosition = arrayOriginLocalPosition[i]; 
			arrayRigidBody[i].transform.localRotation = arrayOriginLocalRotate[i]; 
			
			// Before the impact term, x and z are each random in [-5, 5] and y in [10, 35]. The
			// impact vector is scaled by 5, so (1, 0, 0) adds 5 to x.
			arrayRigidBody[i].velocity = new Vector3(UnityEngine.Random.Range(-force , force) , UnityEngine.Random.Range(10f , 35f) , UnityEngine.Random.Range(-force , force)) + inImpactVector * force * 1.0f;
			// Each spin axis gets an independent random value in [-640, 640].
			arrayRigidBody[i].angularVelocity = new Vector3(UnityEngine.Random.Range(-torque , torque) , UnityEngine.Random.Range(-torque , torque) , UnityEngine.Random.Range(-torque , torque));
		}
	}
}
