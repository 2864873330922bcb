/*
 * Runs a treasure-hunt mission. Awake hides the collect prompt and shows the map sprite for the
 * player's current treasure, and Start tells EventManager to begin the hunt. After that,
 * EventManager events drive the UI. Entering or leaving the treasure area shows or hides the
 * collect prompt. Far, medium and close distance events switch the bar and ship indicators and
 * play a sound. OnCollectTreasure moves the treasure ID from the active maps to the collected list
 * and completes the mission.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.Audio;

public class HiddenTreasureMission : MonoBehaviour 
{
    public GameObject ShowTreasureUI;
    public Image TreasureMapImage;
    public GameObject TreasureMapObject;

    public AudioClip CloseSound;
    public AudioClip MediumFarSound;

    public GameObject BarClose, BarMedium, BarFar, ShipClose, ShipMedium, ShipFar;

    /// <summary>
    /// Far and medium use the same clip, so the higher medium pitch is what makes them sound
    /// different.
    /// </summary>
    private float ClosePitch = 1f, MediumPitch = 1.25f, FarPitch = 1f;

    enum TreasureDistance
    {
        None,
        Far,
        Medium,
        Close
    }

    /// <summary>
    /// Last distance band shown. It starts at None, so the first distance event always updates the
    /// UI, while repeats of the same band do nothing.
    /// </summary>
    TreasureDistance treasureDistance;

    private void Awake()
    {
        ShowTreasureUI.SetActive(false);

        var treasure = Singleton<Database>.Instance.GetTreasureQuest(PlayerData.CurrentTreasureID);

        // When no treasure quest matches the ID, the map object is left as it is in the scene.
        if (treasure != null)
        {
            TreasureMapImage.sprite = Singleton<Database>.Instance.GetTreasureQuest(PlayerData.CurrentTreasureID).TreasureData.TreasureLocationSprite;
            TreasureMapObject.SetActive(true);
        }
    }

    private void OnEnable()
    {
        // Each subscription is removed in OnDisable, so a disabled mission stops reacting to these
        // static events.
        EventManager.OnPlayerTreasureEnter += OnPlayerTreasureEnter;
        EventManager.OnPlayerTreasureExit += OnPlayerTreasureExit;

        EventManager.OnTreasureCloseDistance += EventManager_OnTreasureCloseDistance;
        EventManager.OnTreasureMediumDistance += EventManager_OnTreasureMediumDistance;
        EventManager.OnTreasureFarDistance += EventManager_OnTreasureFarDistance;
    }

    private void OnDisable()
    {
        EventManager.OnPlayerTreasureEnter -= OnPlayerTreasureEnter;
        EventManager.OnPlayerTreasureExit -= OnPlayerTreasureExit;

        EventManager.OnTreasureCloseDistance -= EventManager_OnTreasureCloseDistance;
        EventManager.OnTreasureMediumDistance -= EventManager_OnTreasureMediumDistance;
        EventManager.OnTreasureFarDistance -= EventManager_OnTreasureFarDistance;
    }

    private void Start()
    {
        // Unity runs Start after OnEnable, so the handlers are already subscribed when the hunt
        // begins.
        EventManager.StartTreasureMission();
    }

    void OnPlayerTreasureEnter()
    {
        if (ShowTreasureUI != null)
        {
            ShowTreasureUI.SetActive(true);
        }
    }

    void OnPlayerTreasureExit()
    {
        if (ShowTreasureUI != null)
        {
            ShowTreasureUI.SetActive(false);
        }
    }

    /// <summary>
    /// Adds the treasure to the collected list, removes it from the active maps, then ends the
    /// mission.
    /// </summary>
    public void OnCollectTreasure()
    {
        // Removes map id from activegMaps
        WelbeVel.Singleton<Account>.Instance.CollectedTreasures.Property.Add(PlayerData.CurrentTreasureID);
        WelbeVel.Singleton<Account>.Instance.ActiveTreasureMaps.Property.Remove(PlayerData.CurrentTreasureID);

        MissionEvents.MissionComplete();
    }

    void EventManager_OnTreasureFarDistance()
    {
        if (treasureDistance != TreasureDistance.Far)
        {
            treasureDistance = TreasureDistance.Far;

            BarClose.SetActive(false);
            BarMedium.SetActive(false);
            BarFar.SetActive(true);

            ShipClose.SetActive(false);
            ShipMedium.SetActive(false);
            ShipFar.SetActive(true);

            WelbeVel.Singleton<AudioManager>.Instance.PlayOneShot(MediumFarSound, 2.5f, SoundType.FX, FarPitch);
        }
    }

    void EventManager_OnTreasureMediumDistance()
    {
        if (treasureDistance != TreasureDistance.Medium)
        {
            treasureDistance = TreasureDistance.Medium;

            // Bars build up: medium shows the far and medium bars and close shows all three, while
            // exactly one ship icon is shown per band.
            BarClose.SetActive(false);
            BarMedium.SetActive(true);
            BarFar.SetActive(true);

            ShipClose.SetActive(false);
            ShipMedium.SetActive(true);
            ShipFar.SetActive(false);

            WelbeVel.Singleton<AudioManager>.Instance.PlayOneShot(MediumFarSound, 2.5f, SoundType.FX, MediumPitch);
        }
    }

    void EventManager_OnTreasureCloseDistance()
    {
        if (treasureDistance != TreasureDistance.Close)
        {
            treasureDistance = TreasureDistance.Close;

            BarClose.SetActive(true);
            BarMedium.SetActive(true);
            BarFar.SetActive(true);

            ShipClose.SetActive(true);
            ShipMedium.SetActive(false);
            ShipFar.SetActive(false);

            // Close uses its own clip and pitch, not the clip shared by far and medium.
            WelbeVel.Singleton<AudioManager>.Instance.PlayOneShot(CloseSound, 1.5f, SoundType.FX, ClosePitch);
        }
    }
}
