/*
 * Shows the main-quest button only while QuestManager reports an active main quest. It checks
 * again on enable and whenever MainQuestAcceptUI raises OnQuestAccept, and a click opens that UI.
 */
using UnityEngine;
using WelbeVel.UI;
using WelbeVel;

public class ShowMainQuestButton : MonoBehaviour
{
	public UIButton Button;
	public GameObject ButtonObj;
	public UIAnimationPosition UIAnimationPosition;
	public MainQuestAcceptUI MainQuestAcceptUI;
	
	void OnEnable()
	{
		Button.onClick.AddListener(OnClick);
		
		MainQuestAcceptUI.OnQuestAccept += CheckMainQuest;
		CheckMainQuest();
	}
	
	void OnDisable()
	{
		// Both handlers are removed on disable, so enabling again does not stack duplicate
		// listeners.
		Button.onClick.RemoveListener(OnClick);
		
		MainQuestAcceptUI.OnQuestAccept -= CheckMainQuest;
	}
	
	//-Shows - MainQuest- button only when there is an active main quest
	void CheckMainQuest()
	{
		var active = QuestManager.CheckMainQuest();

		ButtonObj.SetActive(active);

		if (UIAnimationPosition != null)
		{
			// The position animation runs only while the button is shown.
			UIAnimationPosition.enabled = active;
		}
	}
	
	void OnClick()
	{
		MainQuestAcceptUI.Show();
	}
}
