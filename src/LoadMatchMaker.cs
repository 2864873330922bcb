/*
 * Button component that, once Awake wires its click listener, asks the LoadInScenes singleton to
 * load the match maker.
 */
using WelbeVel;
using WelbeVel.UI;
using UnityEngine;

[RequireComponent(typeof(UIButton))]
public class LoadMatchMaker : MonoBehaviour
{
    protected UIButton _UIButton;

    protected void Awake()
    {
        _UIButton = GetComponent<UIButton>();
        _UIButton.onClick.AddListener(OnClick);
    }

    public void OnClick()
    {
        Singleton<LoadInScenes>.Instance.LoadMatchMaker();
    }
}
