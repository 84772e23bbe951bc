/*
 * Fills the share card with a subject and a nickname, and cycles its background through arrayBG,
 * starting from a random index chosen in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class N5UIDialogShareScreen : MonoBehaviour {
	public Texture[]	arrayBG;
	public RawImage		rawBG;
	public Text			textSubject;
	public Text			textNickname;
	public GameObject	objectRoot;
	int textureTurn;
	//--------------------------------
	public class Content {
		public string subject;
		public string nickName;

		//--------------------------------
		public Content(string inSub, string inNick) {
			subject = inSub;
			nickName = inNick;
		}
	};

	//--------------------------------
	void Awake() {
		textureTurn				= Random.Range(0, arrayBG.Length);
	}


	//--------------------------------
	public void Initialize(Content inContent, bool onlyQRCode) {
		// A null content keeps the texts from the previous call.
		if( inContent != null ) {
			textSubject.text = inContent.subject;
			textNickname.text = inContent.nickName;
		}

		objectRoot.SetActive(!onlyQRCode);
		rawBG.texture = arrayBG[textureTurn];
		// Advances with wrap-around. With 3 backgrounds and textureTurn at 2, this call shows
		// index 2 and the next call shows index 0. arrayBG must not be empty.
		++textureTurn;
		if( textureTurn > arrayBG.Length - 1 ) {
			textureTurn = 0;
		}
	}
}
