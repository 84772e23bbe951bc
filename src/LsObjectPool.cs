/*
 * Pools instances of each prefab found under the Resources folder "Prefab", keyed by prefab name.
 * On Start it loads the prefabs, creates one inactive instance of each under a per-type child
 * root, and starts a loop that destroys spares left idle too long. Callers Take an instance, which
 * removes it from the idle list and tracks it as active, and hand it back with Return, which
 * deactivates it, stamps its time and reparents it. Static is set in Awake, so other scripts can
 * reach the pool from their Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LsObjectPool : MonoBehaviour
{
	public static LsObjectPool Static = null;
	private void Awake()
	{
		Static = this;
	}

	private void Start()
	{
		Load();
		StartCoroutine("CoroutineManagePool");
	}
	private void OnDestroy()
	{
		// Clearing the reference stops other scripts from reaching a destroyed pool.
		Static = null;
	}
	private void Update()
	{

	}
	/// <summary>
	/// Once a second, destroys at most one idle object per type: it must be inactive, carry a
	/// timestamp, have been idle for over 180 seconds, and not be the last idle one of its type.
	/// </summary>
	private IEnumerator CoroutineManagePool()
	{
		while (true) {
			foreach (List<GameObject> listObject in dicObject.Values) {
				foreach (GameObject aObject in listObject) {
					LsObjectLastAccessTime lastAccess = aObject.GetComponent<LsObjectLastAccessTime>();
					if (lastAccess && !aObject.activeSelf && listObject.Count > 1 && (Time.realtimeSinceStartup - lastAccess.lastAccessTime) > 180) { // 사용횟수는 일정 수준 이상으로 유지합니다.
						listObject.Remove(aObject);
						Destroy(aObject);
						// Leaving the inner loop right after Remove is required, because changing
						// a list while it is being enumerated throws.
						break;
					}
				}
			}
			yield return new WaitForSeconds(1);
		}
	}

	private Dictionary<string, GameObject> dicPrefab = new Dictionary<string, GameObject>();
	private Dictionary<string, GameObject> dicTypeRoot = new Dictionary<string, GameObject>();
	private Dictionary<string, List<GameObject>> dicObject = new Dictionary<string, List<GameObject>>();
	private Dictionary<string, List<GameObject>> dicObjectActive = new Dictionary<string, List<GameObject>>();

	private const string prefabPath = "Prefab";

	private void Load()
	{
		List<string> listObjectName = new List<string>();
		GameObject[] prefabs = Resources.LoadAll<GameObject>(prefabPath);
		foreach (GameObject aObject in prefabs) {
			// Duplicate prefab names make Add throw.
			dicPrefab.Add(aObject.name, aObject);
			listObjectName.Add(aObject.name);
		}
		foreach (string aName in listObjectName) {
			Alloc(1, aName); // 사전 할당. 버벅임 방지.
		}
		// Started after the pre-allocation so it sees every pooled object.
		StartCoroutine("CoroutinePreload");
	}

	private IEnumerator CoroutinePreload()
	{
		foreach (string aKey in dicObject.Keys) {
			List<GameObject> listObject = dicObject[aKey];
			foreach (GameObject aObject in listObject) {
				// Objects named crash_piece are shown for one frame at a far-off position; after
				// that, every active pooled object is switched off again.
				if ("crash_piece" == aObject.name)
				{
					aObject.SetActive(true);
					aObject.transform.localPosition = new Vector3(-100000, -100000, -100000);
				}
			}
		}
		yield return null;
		foreach (string aKey in dicObject.Keys) {
			List<GameObject> listObject = dicObject[aKey];
			foreach (GameObject aObject in listObject) {
				if (aObject.activeSelf) {
					aObject.SetActive(false);
				}
			}
		}
	}

	private void AdjustRendererSetting(GameObject inTarget)
	{
		Renderer[] listRender = inTarget.GetComponentsInChildren<Renderer>();
		foreach (Renderer aRender in listRender) {
			aRender.useLightProbes = false;
		}
	}

	/// <summary>
	/// inType must name a loaded prefab, or the prefab lookup throws. The type root is created the
	/// first time a type is seen, and again after Clear.
	/// </summary>
	public void Alloc(int inSize, string inType)
	{
		if (dicObject.ContainsKey(inType) == false) {
			dicObject.Add(inType, new List<GameObject>());
			dicObjectActive.Add(inType, new List<GameObject>());
		}
		if (dicTypeRoot.ContainsKey(inType) == false) {
			GameObject aGameObject = new GameObject(inType);
			aGameObject.transform.parent = transform;
			dicTypeRoot[inType] = aGameObject;
		}

		List<GameObject> list = dicObject[inType];

		for (int i = 0; i < inSize; i++) {
			// Each new instance joins the idle list inactive and under the type root; its
			// timestamp component is added while it is still active.
			GameObject aObject = GameObject.Instantiate(dicPrefab[inType]);

			list.Add(aObject);
			aObject.AddComponent<LsObjectLastAccessTime>();
			aObject.SetActive(false);
			aObject.transform.SetParent(dicTypeRoot[inType].transform);
			AdjustRendererSetting(aObject);
		}
	}
	public bool IsTherePrefab(string prefabName)
	{
		return dicPrefab.ContainsKey(prefabName);
	}

	public GameObject Take(string inType)
	{
		// An unknown type, or one removed by Clear, gets its lists and root from Alloc, which also
		// creates the idle instance handed out below.
		if (dicTypeRoot.ContainsKey(inType) == false) {
			Alloc(1, inType);
		}

		GameObject aObject = null;
		List<GameObject> list = dicObject[inType];

		// Hands out the first idle instance without activating it or moving it from the type root,
		// so the caller activates and places it.
		if (list.Count > 0) {
			aObject = list[0];
			list.Remove(aObject);
		} else {
			// With no idle instance, a new one is built the same way Alloc does; a type with no
			// loaded prefab logs an error and then throws on the lookup.
			if(!dicPrefab.ContainsKey(inType))
			{
				Debug.LogError("LsObjectPool.Take - " + inType);
			}
			aObject = GameObject.Instantiate(dicPrefab[inType]);
			aObject.AddComponent<LsObjectLastAccessTime>();
			aObject.SetActive(false);
			aObject.transform.SetParent(dicTypeRoot[inType].transform);
			AdjustRendererSetting(aObject);
		}

		dicObjectActive[inType].Add(aObject);

		return aObject;
	}

	public void Return(GameObject inObject, string inType)
	{
		// The type must have been allocated, or this lookup throws.
		List<GameObject> list = dicObject[inType];
		dicObjectActive[inType].Remove(inObject);

		// An object that is already idle is left alone, so returning it twice does not add it
		// twice.
		if (list.Contains(inObject) == false) {
			if (inObject.activeSelf) {
				inObject.SetActive(false);
			}

			list.Add(inObject);

			LsObjectLastAccessTime lastAccessTime = inObject.GetComponent<LsObjectLastAccessTime>();
			if (lastAccessTime) {
				lastAccessTime.lastAccessTime = Time.realtimeSinceStartup;
			}
			// Reparenting is skipped if Clear removed the root; passing false keeps the local
			// transform values instead of the world position.
			if (dicTypeRoot.ContainsKey(inType)) {
				inObject.transform.SetParent(dicTypeRoot[inType].transform, false);
			}
		}
	}

	public void Return(GameObject inObject)
	{
		// Finds the type by searching the active lists, so only objects handed out by Take can be
		// returned this way.
		foreach (string aType in dicObjectActive.Keys) {
			if (dicObjectActive[aType].Contains(inObject)) {

				Return(inObject, aType);
				dicObjectActive[aType].Remove(inObject);
				break;
			}
		}
	}

	public void Clear(string inType)
	{
		List<GameObject> list = dicObject[inType];
		list.Clear();

		// Destroying the root also destroys the idle instances parented under it; a later Take or
		// Alloc builds a new root.
		Destroy(dicTypeRoot[inType]);
		dicTypeRoot.Remove(inType);
	}

	public void RefreshPrefab()
	{
		// Only the prefab table is replaced; existing pooled instances and roots are kept.
		dicPrefab.Clear();
		GameObject[] prefabs = Resources.LoadAll<GameObject>(prefabPath);
		foreach (GameObject aObject in prefabs) {
			dicPrefab.Add(aObject.name, aObject);
		}
	}
}
