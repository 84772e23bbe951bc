/*
 * Takes a pooled particle object by prefab name, parents it under transformParent or this object
 * at offset, plays it after delayTime, and hands it back to the pool. Load must run before Play,
 * which uses loadObject. Release calls the end callback, stops the play coroutine, restores the
 * saved parent and returns the object.
 */
using UnityEngine;
using System.Collections;

//	FX를 사용하는 클래스
//	object pooling을 사용함
public class N5FxPiece : MonoBehaviour{
	public Vector3 offset;
	public string prefabName;

	public Transform transformParent = null;
	public float delayTime = 0;

	GameObject loadObject = null;
	ParticleSystem loadParticle = null;
	Transform oldParent = null;
	N5FxControl.delegateFxEnd delegateEnd = null;


	public void Play(N5FxControl.delegateFxEnd inDelegate = null){
		delegateEnd = inDelegate;
		// Saved so Release can put the object back under its previous parent.
		oldParent = loadObject.transform.parent;
		if(transformParent){
			loadObject.transform.SetParent(transformParent, false);
		}else{
			loadObject.transform.SetParent(this.transform, false);
		}
		loadObject.transform.localPosition = offset;
		StartCoroutine("CoroutinePlay");
	}

	public void Load(){
		// Returns any object already held before taking a new one.
		Release();
		loadObject = LsObjectPool.Static.Take(prefabName);
		loadParticle = loadObject.GetComponent<ParticleSystem>();
	}

	public void Release(){
		if(delegateEnd != null){
			delegateEnd();
		}
		StopAllCoroutines();
		if(loadObject){
			loadObject.transform.SetParent(oldParent);
			LsObjectPool.Static.Return(loadObject);
			loadObject = null;
		}
		delegateEnd = null;
	}

	IEnumerator CoroutinePlay(){
		CFX_AutoDestructShuriken[] arrayAutoDestruct = loadObject.GetComponentsInChildren<CFX_AutoDestructShuriken>();
		foreach(CFX_AutoDestructShuriken aDestruct in arrayAutoDestruct){
			aDestruct.OnlyDeactivate = true;
		}

		yield return new WaitForSeconds(delayTime);

		loadObject.SetActive(true);
		loadParticle.Clear(true);
		loadParticle.Play(true);

		if(loadParticle.loop == false){
			// A non-looping effect with duration 2 is released 3 seconds after it starts playing;
			// looping ones wait for an outside Release.
			yield return new WaitForSeconds(loadParticle.duration + 1);
			Release();
		}
	}
}
