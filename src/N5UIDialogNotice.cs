/*
 * Shows a notice text; the close button or the scene's registered close action hides it and drops
 * that registration.
 */
using UnityEngine;
using UnityEngine.UI;


public class N5UIDialogNotice : MonoBehaviour {
	public Text						textNotice;
	public Button					buttonClose;

	public void Close() {
		gameObject.SetActive (false);

		N5SceneManager.Static.UnregisterClose (Close);
	}

	void Awake() {
		buttonClose.onClick.AddListener (() => {
			Close();
		});
	}

	void Start() {
		N5SceneManager.Static.RegisterClose (Close);
	}
}
