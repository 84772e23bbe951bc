/*
 * Pop-up that shows a single reward of gem, gold or knight type and can share a prepared message.
 * Enabling it registers Close with the scene manager, and Close unregisters it. SetShareContent
 * decides whether the share button appears at all.
 */
using UnityEngine;
using UnityEngine.UI;

public class N5UIDialogReward : MonoBehaviour {
	public Button		buttonClose;
	public Button		buttonShare;
	public GameObject	root;
	public GameObject	rootGem;
	public GameObject	rootGold;
	public GameObject	rootKnight;
	public Text			textRewardGem;
	public Text			textRewardGold;
	public Text			textRewardKnight;
	public Text			textRewardKnightPower;
	public Text			textRewardKnightName;

	private N5UIDialogShareScreen.Content shareContent;

	//--------------------------------
	void Awake() {
		buttonClose	.onClick.AddListener(
			() => {
				Close();
			});
		buttonShare	.onClick.AddListener(
			() => {
				LsEventListener.Broadcast("EVENT_SHARING_WITH_SHARESCREEN", shareContent);
			});
	}

	//--------------------------------
	void OnEnable() {
		N5SceneManager.Static.RegisterClose(Close);
	}

	//--------------------------------
	void Close() {
		this.gameObject.SetActive(false);
		N5SceneManager.Static.UnregisterClose(Close);
	}

	//--------------------------------
	public void SetShareContent(N5UIDialogShareScreen.Content inShareContent) {
		shareContent = inShareContent;
		// A null content hides the share button, so it can't be clicked without content to
		// broadcast.
		buttonShare.gameObject.SetActive(shareContent != null);
	}

	//--------------------------------
	public void Reward(Reward_Type inType, int inValue) {
		rootGem			.SetActive(false);
		rootGold		.SetActive(false);
		rootKnight		.SetActive(false);
		if( inType == Reward_Type.GEM ) {
			rootGem			.SetActive(true);
			textRewardGem	.text = inValue.ToString();
		} else if( inType == Reward_Type.GOLD ) {
			rootGold		.SetActive(true);
			textRewardGold	.text = inValue.ToString();
		} else if( inType == Reward_Type.KNIGHT ) {
			rootKnight		.SetActive(true);
			// For knight rewards, inValue is a knight table ID. The knight's power, name string ID
			// and skill description string ID are all looked up from it.
			textRewardKnightPower.text = N5Data.Static.GetPowerFromKnightTable(inValue).ToString();
			int name = N5Data.Static.GetNameFromKnightTable(inValue);
			int desc = N5Data.Static.GetSkillDescFromKnightTable(inValue);
			textRewardKnightName.text = N5Data.Static.GetString(name);
			textRewardKnight.text = N5Data.Static.GetString(desc);
		} else {
			// Any other reward type closes the dialog instead of showing an empty panel.
			Close();
		}
	}
}
