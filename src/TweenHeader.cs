/*
 * Each ToggleHeader call plays the DOTweenAnimation on the same object, alternating forward and
 * backward.
 */
using UnityEngine;
using DG.Tweening;

public class TweenHeader : MonoBehaviour
{
    DOTweenAnimation tween;

    bool toggle;

    // Use this for initialization
    void Awake()
    {
        tween = GetComponent<DOTweenAnimation>();
    }

    //True = gethide, False = gethidden
    public bool ToggleHeader()
    {
        // toggle starts false, so the first call plays forward and returns true.
        toggle = !toggle;

        if(toggle)
        {
            tween.DOPlayForward();
        }
        else
        {
            tween.DOPlayBackwards();
        }

        return toggle;
    }

}
