/*
 * Plays gun, hit and destroy sounds through AudioManager. Every OnGunsFired plays a random fire
 * clip at a random pitch between PitchMin and PitchMax. Hit and destroy sounds are throttled
 * separately: each needs a random gap of 0.1 to 0.25 s since its last play, measured in real time,
 * so the time scale does not affect the throttle.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.Audio;

public class GameSounds : MonoBehaviour
{

    public static GameSounds Instance;

    public AudioClip[] FireSounds;
    public float PitchMin;
    public float PitchMax;
    /// <summary>
    /// Starting at -5 lets the first hit or destroy sound always play.
    /// </summary>
    float lastHitFireTime = -5f;
    float lastDestroyFireTime = -5f;
    float randomHitWait;
    float randomDestroyWait;

    void Awake()
    {
        Instance = this;

        randomHitWait = Random.Range(0.1f, 0.25f);
        randomDestroyWait = Random.Range(0.1f, 0.25f);
    }

    void OnEnable()
    {
        EventManager.OnGunsFired += EventManager_OnGunsFired;
    }

    void OnDisable()
    {
        EventManager.OnGunsFired -= EventManager_OnGunsFired;
    }

    void EventManager_OnGunsFired(float item)
    {
        float pitch = Random.Range(PitchMin, PitchMax);

        // The integer Random.Range excludes its maximum, so any index into a non-empty FireSounds
        // is valid.
        Singleton<AudioManager>.Instance.PlayOneShot(FireSounds[Random.Range(0, FireSounds.Length)], 1f, SoundType.FX, pitch);
    }

    public void PlayHitFX(AudioClip clip)
    {
        // With the last play at 10.0 s and a wait of 0.2, calls before 10.2 s are dropped. Each
        // accepted play rolls a fresh wait.
        if (lastHitFireTime + randomHitWait <= Time.realtimeSinceStartup)
        {
            Singleton<AudioManager>.Instance.PlayOneShot(clip, 1f, SoundType.FX);
            lastHitFireTime = Time.realtimeSinceStartup;
            randomHitWait = Random.Range(0.1f, 0.25f);
        }
    }

    public void PlayDestroyFX(AudioClip clip)
    {
        if (lastDestroyFireTime + randomDestroyWait <= Time.realtimeSinceStartup)
        {
            Singleton<AudioManager>.Instance.PlayOneShot(clip, .2f, SoundType.FX);
            lastDestroyFireTime = Time.realtimeSinceStartup;
            randomDestroyWait = Random.Range(0.1f, 0.25f);
        }
    }
}
