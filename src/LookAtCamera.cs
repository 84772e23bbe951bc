/*
 * Each frame, in the editor as well as in play, turns this object toward the target's position
 * raised by offset, keeping world up.
 */
using UnityEngine;


[ExecuteInEditMode]
public class LookAtCamera : MonoBehaviour
{
	public Transform	target;						// 바라볼 목표
	public Vector3		offset = new Vector3(0, 1, 0);
	
	void Update()
	{
		 transform.LookAt(target.position + offset, Vector3.up); 
        if( Input.GetKeyUp(KeyCode.Space))
        {
            Debug.LogError(1);
        }
	}
}
