/*
 * Shows the active treasure map count once in Awake, and hides the notification object when there
 * are none; the count is not refreshed afterwards.
 */
using UnityEngine;
using UnityEngine.UI;

public class ActiveTreasureQuestsCount : MonoBehaviour
{
    [SerializeField] Text TreasureQuestsText;
    [SerializeField] GameObject NotificationObject;

    void Awake()
    {
        int questcount = Account.Instance.ActiveTreasureMaps.Property.Count;
        if (questcount == 0) NotificationObject.SetActive(false);
        else TreasureQuestsText.text = questcount.ToString();
    }
}
