using UnityEngine;
using DG.Tweening;

/// <summary>
/// Lightning fx.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class Lightning : MonoBehaviour
{
	/// <summary>
	/// Lightning prefab, must have lightning sprite on it.
	/// </summary>
	public SpriteRenderer LightningPrefab;

	/// <summary>
	/// Y offset from 0 plane.
	/// </summary>
	public float YOffset;

	/// <summary>
	/// Minimum time for lightning.
	/// </summary>
	public float RandomTimeMin = 1f;

	/// <summary>
	/// Maximum time for lightning.
	/// </summary>
	public float RandomTimeMax = 10f;

	/// <summary>
	/// Flash sprites.
	/// </summary>
	[Space]
	public Sprite[] Sprites;

	/// <summary>
	/// Snap fx.
	/// </summary>
	public AudioClip[] AudioClips;

    /// <summary>
    /// Cached lightning obj.
    /// </summary>
    protected SpriteRenderer _lightningObj;

    /// <summary>
    /// Lightning fade tween, or the delayed call of the next flash.
    /// </summary>
    protected Tween _lightningTween;

    /// <summary>
    /// Material of skybox.
    /// </summary>
    protected Material _skyBox;

    /// <summary>
    /// Audiosource.
    /// </summary>
    protected AudioSource _audioSource;

    /// <summary>
    /// Used to flip lightning.
    /// </summary>
    protected bool _lightningFlip;

    /// <summary>
    /// OnAwake cache components.
    /// </summary>
    protected void Awake()
	{
		// clone object:
		var obj = GameObject.Instantiate(LightningPrefab.gameObject) as GameObject;

        // cached obj
        _lightningObj = obj.GetComponent<SpriteRenderer>();

        // disable obj
        obj.SetActive(false);

        // cache audiosource
        _audioSource = GetComponent<AudioSource>();

        // we dont want to play some weird sh*t in background
        _audioSource.playOnAwake = false;

        // clone so we safely change color
        _skyBox = new Material(RenderSettings.skybox);

        // assign
        RenderSettings.skybox = _skyBox;

        // set exposure to normal
        _skyBox.SetFloat ("_Exposure", 1f);
	}

	/// <summary>
	/// OnEnable start the lightning loop.
	/// </summary>
	protected void OnEnable()
	{
		// The first flash waits a random delay between RandomTimeMin and RandomTimeMax, so
		// enabling never flashes at once.
		ShowRandomLightningFx();
	}

	/// <summary>
	/// OnDisable stop the lightning effect.
	/// </summary>
	protected void OnDisable()
	{
        // Killing the pending tween (the fade or the delayed call) stops the next flash.
        if (_lightningTween != null)
        {
            _lightningTween.Kill();
        }

        if (_lightningObj != null)
        {
            // disable object on disable
            _lightningObj.gameObject.SetActive(false);
        }

        // Exposure goes back to 1 so a flash caught mid-fade does not leave the sky bright.
        if (_skyBox != null)
        {
            // set back to normal exposure
            _skyBox.SetFloat("_Exposure", 1f);
        }
	}

	/// <summary>
	/// Enable lightning object and trigger lightning fade effect.
	/// </summary>
	protected void ShowLightningFx()
	{
		// Yaws the camera rotation by up to 40 degrees either way so flashes appear across the
		// view, not just dead ahead.
		var rot = Camera.main.transform.rotation * Quaternion.Euler(0, Random.Range(-40, 40), 0);
		
		// Places the flash 150 units inside the far clip plane, so with a far plane of 1000 it
		// sits 850 units out and is not clipped.
		var pos = Camera.main.transform.position + rot * Vector3.forward * (Camera.main.farClipPlane - 150f);

		// Height is fixed to YOffset whatever the camera pitch, keeping the bolt on the horizon.
		pos.y = YOffset;
		
		_lightningObj.transform.position = pos;

        // show obj
        _lightningObj.gameObject.SetActive(true);

        // set white color
        _lightningObj.color = Color.white;

        // random sprite
        _lightningObj.sprite = Sprites[Random.Range(0, Sprites.Length)];

        var scale = _lightningObj.transform.localScale;

        // Mirrors every other flash by negating x scale; because the stored scale is reused, the
        // sign simply alternates.
        scale.x *= _lightningFlip ? 1 : -1;

        _lightningFlip = !_lightningFlip;
		
		_lightningObj.transform.localScale = scale;

		// fade lightning after some seconds then cal show again
		_lightningTween = _lightningObj.DOFade(0f, 0.8f).OnComplete(ShowRandomLightningFx);

        // set exposure up
        _skyBox.SetFloat("_Exposure", 2f);

        // set to normal exposure
        _skyBox.DOFloat(1, "_Exposure", 0.3f).SetEase(Ease.InOutBounce);

        // snap some fingers!
        _audioSource.PlayOneShot(AudioClips[Random.Range(0, AudioClips.Length)], 2f);
	}

	/// <summary>
	/// Hide lightning gameobject and schedule ShowLightningFx after a random delay.
	/// </summary>
	protected void ShowRandomLightningFx()
	{
        _lightningObj.gameObject.SetActive(false);

		// do a delay call for random time then show lightning
		_lightningTween = DOVirtual.DelayedCall(Random.Range(RandomTimeMin, RandomTimeMax), ShowLightningFx);
	}

    /// <summary>
    /// OnDestroy remove material.
    /// </summary>
    protected void OnDestroy()
    {
        // The tween is killed before the material is destroyed so no callback touches a destroyed
        // skybox.
        if (_lightningTween != null)
        {
            _lightningTween.Kill();
        }

        if (_skyBox != null)
        {
            // destroy clone material
            Destroy(_skyBox);
        }
    }
}
