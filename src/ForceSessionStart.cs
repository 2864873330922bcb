/*
 * Hooks the attached UIButton's click so it logs and opens a GameSparksRT connection directly.
 */
using UnityEngine;
using UnityEngine.Events;
using WelbeVel.UI;

/// <summary>
/// Expects a UIButton on the same GameObject.
/// </summary>
public class ForceSessionStart : MonoBehaviour
{
    void Start ()
    {
        GetComponent<UIButton>().onClick.AddListener(OnClick);
    }

    void OnClick()
    {
        Debug.Log("Force Start");
        GameSparksRTUnity.Instance.Connect();
    }
}
