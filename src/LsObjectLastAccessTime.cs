/*
 * Stores a real-time stamp, set on wake, that marks an object's last use.
 */
using UnityEngine;

public class LsObjectLastAccessTime : MonoBehaviour
{
	public float lastAccessTime;
	private void Awake()
	{
		lastAccessTime = Time.realtimeSinceStartup;
	}
}
