/*
 * Clicking the attached UIButton asks the IAPManager to log the stored product receipts.
 */
using UnityEngine;
using WelbeVel;

public class LogReceipts : MonoBehaviour
{
    void Awake()
    {
        GetComponent<WelbeVel.UI.UIButton>().onClick.AddListener(OnClick);
    }
    void OnClick()
    {
        WelbeVel.IAP.IAPManager.Instance.LogProductReceipts();
    }

}
