/*
 * Toggles configured object lists in two phases of a mission's end. The first phase runs on
 * MissionEvents complete/fail, or on EventManager wave clear/fail. The second runs on
 * EventManager's mission complete/fail after the result animation. The public *Finished methods
 * are the animation endpoints: they raise screens or load the map, and the complete/fail ones
 * apply the second-phase lists directly before raising EventManager's event.
 */
using UnityEngine;

/// <summary>
/// A really generic script that can enable / disable a bunch of gameobjects be on behalf of mission complete / complete animations eventing.
/// </summary>
public class MissionFinishEvents : MonoBehaviour
{
    /// <summary>
    /// Loops read each array's Length directly, so each must be non-null, though it may be empty.
    /// </summary>
    public GameObject[] enableOnMissionComplete, disableOnMissionComplete,
                        enableOnMissionFail, disableOnMissionFail,
                        enableAfterMissionCompleteAnimation, disableAfterMissionCompleteAnimation,
                        enableAfterMissionFailAnimation, disableAfterMissionFailAnimation;

    /// <summary>
    /// Set whenever OnRegisterMissionData fires while this component is enabled.
    /// </summary>
    protected Mission.MissionData _missionData;

    private void OnEnable()
    {
        Debug.Log("On Enable on: " + gameObject.name);

        MissionEvents.OnMissionComplete += MissionEvents_OnMissionComplete;
        MissionEvents.OnMissionFail += MissionEvents_OnMissionFail;

        EventManager.OnMissionComplete += EventManager_OnMissionComplete;
        EventManager.OnMissionFail += EventManager_OnMissionFail;
        EventManager.OnWaveClear += EventManager_OnWaveClear;
        EventManager.OnWaveFailed += EventManager_OnWaveFailed;

        // Only this list is reset on enable. The others keep whatever state they last had.
        for (int i = 0; i < enableOnMissionComplete.Length; i++)
        {
            enableOnMissionComplete[i].SetActive(false);
        }

        MissionEvents.OnRegisterMissionData += GetMissionData;
    }

    private void OnDisable()
    {
        MissionEvents.OnMissionComplete -= MissionEvents_OnMissionComplete;
        MissionEvents.OnMissionFail -= MissionEvents_OnMissionFail;
        EventManager.OnMissionComplete -= EventManager_OnMissionComplete;
        EventManager.OnMissionFail -= EventManager_OnMissionFail;
        EventManager.OnWaveClear -= EventManager_OnWaveClear;
        EventManager.OnWaveFailed -= EventManager_OnWaveFailed;
        MissionEvents.OnRegisterMissionData -= GetMissionData;
    }

    private void GetMissionData(Mission.MissionData MissionData)
    {
        _missionData = MissionData;
    }

    public void TreasureAnimationFinished()
    {
        LoadInScenes.Instance.LoadMissionMap();
    }

    public void MissionCompleteAnimationFinished()
    {
        Debug.Log("Finished!");
        EventManager.ShowWinScreen();
        // If the raised event reaches this handler again, the repeated SetActive calls leave the
        // same state.
        EventManager_OnMissionComplete();
        EventManager.MissionComplete();
    }

    public void MissionFailAnimationFinished()
    {
        Debug.Log("Finished!");
        EventManager.ShowFailScreen();
        EventManager_OnMissionFail();
        EventManager.MissionFail();
    }

    /// <summary>
    /// The endless result animations end here: the wave-complete or end-of-endless menu opens.
    /// </summary>
    public void WaveClearAnimationFinished()
    {
        EventManager.WaveClearAnimationFinished();
    }

    public void WaveFailAnimationFinished()
    {
        EventManager.WaveFailAnimationFinished();
    }

    #region Class Methods
    /// <summary>
    /// Wave results reuse the first phase of mission complete/fail. The wave number is ignored.
    /// </summary>
    private void EventManager_OnWaveClear(int wave)
    {
        MissionEvents_OnMissionComplete();
    }

    private void EventManager_OnWaveFailed(int wave)
    {
        MissionEvents_OnMissionFail();
    }

    private void MissionEvents_OnMissionComplete()
    {
        for (int i = 0; i < enableOnMissionComplete.Length; i++)
        {
            enableOnMissionComplete[i].SetActive(true);
        }

        for (int i = 0; i < disableOnMissionComplete.Length; i++)
        {
            disableOnMissionComplete[i].SetActive(false);
        }

    }

    private void MissionEvents_OnMissionFail()
    {
        for (int i = 0; i < enableOnMissionFail.Length; i++)
        {
            enableOnMissionFail[i].SetActive(true);
        }

        for (int i = 0; i < disableOnMissionFail.Length; i++)
        {
            disableOnMissionFail[i].SetActive(false);
        }
    }

    private void EventManager_OnMissionFail()
    {
        for (int i = 0; i < enableAfterMissionFailAnimation.Length; i++)
        {
            enableAfterMissionFailAnimation[i].SetActive(true);
        }

        for (int i = 0; i < disableAfterMissionFailAnimation.Length; i++)
        {
            disableAfterMissionFailAnimation[i].SetActive(false);
        }
    }

    private void EventManager_OnMissionComplete()
    {
        for (int i = 0; i < enableAfterMissionCompleteAnimation.Length; i++)
        {
            enableAfterMissionCompleteAnimation[i].SetActive(true);
        }

        for (int i = 0; i < disableAfterMissionCompleteAnimation.Length; i++)
        {
            disableAfterMissionCompleteAnimation[i].SetActive(false);
        }
    }
    #endregion

}
