using System.Collections;
using UnityEngine;
using WelbeVel.Audio;

/// <summary>
/// Plays the scene's music on this object's AudioSource from Start: the clips one after another
/// (InOrder) or in random order (Random); a single clip loops. StopMusic fades it out, for
/// example at the end of a battle.
/// </summary>
public class PlayMusic : MonoBehaviour
{
    public AudioClip[] Music;
    public PlayType PlayType;
    [Range(0f, 1f)]
    public float Volume = 1f;
    public float FadeOutTime = 1f;

    private AudioSource _audioSource;
    private int _index = -1;
    private bool _stopped;

    void Awake()
    {
        _audioSource = GetComponent<AudioSource>();
        if (_audioSource == null)
        {
            _audioSource = gameObject.AddComponent<AudioSource>();
        }
        _audioSource.playOnAwake = false;
    }

    void Start()
    {
        PlayNext();
    }

    void Update()
    {
        if (!_stopped && !_audioSource.isPlaying)
        {
            PlayNext();
        }
    }

    public void StopMusic()
    {
        if (_stopped)
        {
            return;
        }
        _stopped = true;

        if (isActiveAndEnabled && FadeOutTime > 0f)
        {
            StartCoroutine(FadeOut());
        }
        else
        {
            _audioSource.Stop();
        }
    }

    private void PlayNext()
    {
        int count = Music != null ? Music.Length : 0;
        int valid = 0;
        for (int i = 0; i < count; i++)
        {
            if (Music[i] != null)
            {
                valid++;
            }
        }
        if (valid == 0)
        {
            // Nothing to play: stay silent instead of retrying every frame.
            _stopped = true;
            return;
        }

        do
        {
            _index = PlayType == PlayType.Random ? Random.Range(0, count) : (_index + 1) % count;
        }
        while (Music[_index] == null);

        _audioSource.clip = Music[_index];
        _audioSource.loop = valid == 1;
        _audioSource.volume = Volume;
        _audioSource.Play();
    }

    private IEnumerator FadeOut()
    {
        float startVolume = _audioSource.volume;
        float time = 0f;
        while (time < FadeOutTime)
        {
            time += Time.unscaledDeltaTime;
            _audioSource.volume = Mathf.Lerp(startVolume, 0f, time / FadeOutTime);
            yield return null;
        }
        _audioSource.Stop();
        _audioSource.volume = Volume;
    }
}
