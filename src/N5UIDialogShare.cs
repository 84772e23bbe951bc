/*
 * Lets the player pick a share target. Each target button stores its choice in selected and closes
 * the dialog, while the close button leaves selected at NONE.
 */
using UnityEngine;
using UnityEngine.UI;

public class N5UIDialogShare : MonoBehaviour {
	public Button		buttonClose;
	public Button		buttonWechat;
	public Button		buttonTacent;
	public Button		buttonWeibo;
	public Button		buttonQQ;

	public enum Selected {
		NONE,
		WECHAT,
		WECHAT_MOMENT,
		WEIBO,
		QQ,
	}

	public enum From {
		RANKING,
		ACHIEVE,
		CLEAR,
		KNIGHT,
	};

	/// <summary>
	/// OnEnable resets this to NONE every time, so the initializer value only lasts until the
	/// dialog is first shown. Read it after the dialog hides to learn the player's choice.
	/// </summary>
	public Selected selected = Selected.WECHAT;

	//--------------------------------
	public void Close() {
		this.gameObject.SetActive(false);
		N5SceneManager.Static.UnregisterClose(Close);
	}

	//--------------------------------
	void Awake() {
		buttonWechat		.onClick.AddListener(
			() => {
				selected = Selected.WECHAT;
				Close();
			});
		buttonTacent		.onClick.AddListener(
			() => {
				// The buttonTacent button stands for the WECHAT_MOMENT choice.
				selected = Selected.WECHAT_MOMENT;
				Close();
			});
		buttonWeibo		.onClick.AddListener(
			() => {
				selected = Selected.WEIBO;
				Close();
			});
		buttonQQ		.onClick.AddListener(
			() => {
				selected = Selected.QQ;
				Close();
			});
		buttonClose		.onClick.AddListener(
			() => {
				selected = Selected.NONE;
				Close();
			});
	}

	//--------------------------------
	void OnEnable() {
		selected = Selected.NONE;
		N5SceneManager.Static.RegisterClose(Close);
	}
}
