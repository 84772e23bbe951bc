/*
 * One row of the achievement list: it shows the title, up to two rewards and a claim button, and
 * claims the reward through the server. Assigning achieveData copies the rewards and a snapshot of
 * the player's stage and level progress. SetComplete or SetProgress then sets the row's state.
 * Reward sends the snapshot with the matching kind advanced by one. On success it updates the
 * local user info, refreshes the achievement dialog and opens the reward dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class N5UIListItemAchieve : MonoBehaviour {
	public Text				textTitle;
	public Text				textContent;
	public Image			imageProgress;
	public Text				textProgress;
	public Text				textProgressTotal;
	public Image[]			arrayImageRewardGem;
	public Text[]			arrayTextRewardGem;
	public Image[]			arrayImageRewardGold;
	public Text[]			arrayTextRewardGold;
	public Image[]			arrayImageRewardKnight;
	public Text[]			arrayTextRewardKnight;
	public Image			imageOver;

	public Button			buttonReceive;


	[HideInInspector]
	public N5CSVParserAchieve.Type  typeAchieve;
	[HideInInspector]
	public int						stageProgress;
	[HideInInspector]
	public int						levelProgress;
	[HideInInspector]
	public Reward_Type				rewardType1;
	[HideInInspector]
	public Reward_Type				rewardType2;
	[HideInInspector]
	public int						rewardValue1;
	[HideInInspector]
	public int						rewardValue2;
	[HideInInspector]
	public int						posIndexInList;

	N5CSVParserAchieve.Data			data;

	// Fills the row from a table entry: title, both rewards, and the player's current progress of
	// both kinds, which Reward sends back with the claimed kind advanced.
	public N5CSVParserAchieve.Data achieveData {
		get { return data; }
		set {
			data = value;
			typeAchieve = value.type;
			stageProgress = N5GameServerIf.Static.userInfoReceived.AchievementStage;
			levelProgress = N5GameServerIf.Static.userInfoReceived.AchievementLevel;
			rewardType1 = value.reward_type1;
			rewardValue1 = value.reward_value1;
			rewardType2 = value.reward_type2;
			rewardValue2 = value.reward_value2;
			textTitle.text = value.title;
			SetRewardInfo(rewardType1, rewardValue1, 0);
			SetRewardInfo(rewardType2, rewardValue2, 1);
		}
	}

	//--------------------------------
	public void SetComplete() {
		imageOver.gameObject.SetActive(true);
		buttonReceive.interactable = false;
	}

	/// <summary>
	/// Marks the row as not yet claimed. The claim button works only when canReceive is true.
	/// </summary>
	public void SetProgress(bool canReceive) {
		imageOver.gameObject.SetActive(false);
		buttonReceive.interactable = canReceive;
	}

	//--------------------------------
	public void SetRewardInfo(Reward_Type type, int value, int layer) {
		arrayImageRewardGem[layer].gameObject.SetActive(false);
		arrayImageRewardGold[layer].gameObject.SetActive(false);
		arrayImageRewardKnight[layer].gameObject.SetActive(false);
		arrayTextRewardGem[layer].gameObject.SetActive(false);
		arrayTextRewardGold[layer].gameObject.SetActive(false);
		arrayTextRewardKnight[layer].gameObject.SetActive(false);
		
		if( type == Reward_Type.GEM ) {
			arrayImageRewardGem[layer].gameObject.SetActive(true);
			arrayTextRewardGem[layer].gameObject.SetActive(true);
			arrayTextRewardGem[layer].text = "x " + value;
		} else if( type == Reward_Type.GOLD ) {
			arrayImageRewardGold[layer].gameObject.SetActive(true);
			arrayTextRewardGold[layer].gameObject.SetActive(true);
			arrayTextRewardGold[layer].text = "x " + value;
		} else if( type == Reward_Type.KNIGHT ) {
			arrayImageRewardKnight[layer].gameObject.SetActive(true);
			arrayTextRewardKnight[layer].gameObject.SetActive(true);
			// Knight rewards show the knight's power, looked up by table ID, rather than a count.
			arrayTextRewardKnight[layer].text = "攻击力 " + N5Data.Static.GetPowerFromKnightTable(value);
		}
	}


	//--------------------------------
	void Awake() {
		buttonReceive		.onClick.AddListener(
			() => {
				Reward();
			});
	}

	//--------------------------------
	void Reward() {
		// When offline, only the error box is shown and nothing is sent.
		if( Application.internetReachability == NetworkReachability.NotReachable ) {
			N5SceneManager.Static.MessageBox(N5UIDialogMessage.Type.OK, true, N5Data.Static.GetString(eStringTable.ERROR_TITLE) ,N5Data.Static.GetString(eStringTable.ERROR_NETWORK_OR_AUTH));
			return ;
		}
		int updateLevelProgress = levelProgress;
		int updateStageProgress = stageProgress;

		// Only the counter of the matching kind is advanced. For example, with stage 3, level 5
		// and a stage achievement, "4" and "5" are sent.
		if( typeAchieve == N5CSVParserAchieve.Type.level ) {
			++updateLevelProgress;
		}
		if( typeAchieve == N5CSVParserAchieve.Type.stage ) {
			++updateStageProgress;
		}
		// The wait mask stays on until one of the two callbacks turns it off.
		LsEventListener.Broadcast("EVENT_ENABLE_WAIT_MASK", true , string.Empty);
		RalreVio.Connect.Instance.UpdateAchievement(N5GameServerIf.Static.userIdxRecent , updateStageProgress.ToString(), updateLevelProgress.ToString(),
			( resp ) => {
				LsEventListener.Broadcast("EVENT_ENABLE_WAIT_MASK", false , string.Empty);

				// update data -----------------
				N5GameServerIf.Static.userInfoReceived.AchievementLevel = updateLevelProgress;
				N5GameServerIf.Static.userInfoReceived.AchievementStage = updateStageProgress;
				LsEventListener.Broadcast("EVENT_UI_DIALOG_ACHIEVE_REFRESH");

				// open rewards dialog --------------
				int[] arrayValue = { rewardValue1, rewardValue2 };
				Reward_Type[] arrayType = { rewardType1, rewardType2 };

				string subject = textTitle.text + " " + N5Data.Static.GetString(10207);
				// Both rewards go to the reward dialog, along with share content built from the
				// row's title.
				LsEventListener.Broadcast("EVENT_UI_DIALOG_REWARD", true , arrayType , arrayValue , new N5UIDialogShareScreen.Content(subject , N5GameServerIf.Static.userInfoReceived.NickName ));


			},
			( resp ) => {
				LsEventListener.Broadcast("EVENT_ENABLE_WAIT_MASK", false , string.Empty);
				Debug.LogWarning("CoroutineReward - fail to update achieve progress..");
				// The refresh event is sent on failure as well.
				LsEventListener.Broadcast("EVENT_UI_DIALOG_ACHIEVE_REFRESH");
			}
		);
	}
}
