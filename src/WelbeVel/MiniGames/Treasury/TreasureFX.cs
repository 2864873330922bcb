/*
 * Drives a chest's visuals. Per-instance copies of the fx and glow materials are created on first
 * use, and the lid, TreasureMesh[1], is rotated between its closed and unlocked angles. Opening
 * sets the animator's OpenChest flag, shows the open glow and shows the gold meshes half a second
 * later. The unlock state tweens the lid and the glow alpha together, and the empty state turns on
 * the material's black-and-white setting and lowers its alpha.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using System;

namespace WelbeVel.MiniGames.Treasury
{

	public class TreasureFX : MonoBehaviour
	{

		public Renderer[] TreasureMesh;
		public SpriteRenderer[] SpriteRenderers;
		public Renderer[] GoldMesh;
		public Renderer OpenGlow;
		public Renderer UnlockGlow;
		[Header("Rotation")]
		public Vector3 UnlockRotation = new Vector3(-94f, 0f, 0f);
		public Vector3 CloseRotation = new Vector3(-90f, 0f, 0f);

		[Header("Materials")]
		public Material FxMaterial;
		private Material _fxMaterial;
		public Material GlowMaterial;
		private Material _glowMaterial;

		[Header("Animation")]
		public Animator Animator;

		protected bool _unlockTreasure;
		protected bool _openTreasure;
		protected Color _treasureColor = Color.white;

		/// <summary>
		/// Alpha multiplier: 0.7 while the empty look is on, otherwise 1.
		/// </summary>
		protected float _emptyFxAlpha = 1f;

		protected Tween _chestRotationTween;
		protected Tween _chestGlowTween;
		private const float resyncOpenTime = 3f;
		/// <summary>
		/// Seconds after OpenTreasure before the gold meshes are shown.
		/// </summary>
		private const float resyncFXTimer = .5f;

		/// <summary>
		/// Copies FxMaterial on first use so that colour and black-and-white changes affect only
		/// this chest. All the TreasureMesh renderers share this one copy.
		/// </summary>
		private Material fxMaterial
		{
			get
			{
				if (_fxMaterial == null)
				{
					_fxMaterial = new Material(FxMaterial);
				}

				return _fxMaterial;
			}
		}

		protected Material glowMaterial
		{
			get
			{
				if (_glowMaterial == null)
				{
					_glowMaterial = new Material(GlowMaterial);
				}

				return _glowMaterial;
			}
		}

		/// <summary>
		/// Both glows share a single material copy whose glow alpha starts at zero, so one tween
		/// fades both.
		/// </summary>
		protected virtual void Awake()
		{
			Color glowColor = glowMaterial.GetColor("_Glow");
			glowColor.a = 0f;
			glowMaterial.SetColor("_Glow", glowColor);
			OpenGlow.material = glowMaterial;
			UnlockGlow.material = glowMaterial;

			TreasureMesh[1].transform.localEulerAngles = CloseRotation;

			if (UnlockGlow != null)
				UnlockGlow.gameObject.SetActive(false);

			if (OpenGlow != null)
				OpenGlow.gameObject.SetActive(false);

			for (int i = 0; i < TreasureMesh.Length; i++)
			{
				if (TreasureMesh[i] != null)
				{
					TreasureMesh[i].sharedMaterial = fxMaterial;
				}
			}

			if (Animator == null)
			{
				Animator = GetComponent<Animator>();
			}

		}

		/// <summary>
		/// With the default false, it disables the animator and zeroes the lid angle; true
		/// re-enables the animator and leaves the lid where it is.
		/// </summary>
		public void DisableAnimtions(bool value = false)
		{
			if (Animator == null)
			{
				Animator = GetComponent<Animator>();
			}

			if (Animator != null)
			{
				Animator.enabled = value;
			}

			if (!value)
			{
				TreasureMesh[1].transform.localEulerAngles = Vector3.zero;
			}
		}

		public void OpenTreasure()
		{
			_openTreasure = true;
			OpenChestAnimation();
			OpenGlow.gameObject.SetActive(true);
			StartCoroutine(Timer(resyncFXTimer, SetObjectsActive));
		}

		private IEnumerator Timer(float p_duration, Action cb)
		{
			yield return new WaitForSeconds(p_duration);
			if (cb != null) cb();
		}

		private void OpenChestAnimation()
		{
			if(Animator != null)
			{
				Animator.SetBool("OpenChest", true);
			}
		}

		private void SetObjectsActive()
		{
			for (int i = 0; i < GoldMesh.Length; i++)
			{
				if (GoldMesh[i] != null)
				{
					GoldMesh[i].gameObject.SetActive(true);
				}
			}
		}

		/// <summary>
		/// Repeated values are ignored. Running tweens are killed so a reversal starts from the
		/// current angle and alpha. Unlocking fades the glow in after a 0.5s delay; locking hides
		/// the unlock glow once its fade finishes.
		/// </summary>
		public void UnlockTreasure(bool value)
		{
			if (_unlockTreasure != value)
			{
				_unlockTreasure = value;

				if (_chestRotationTween != null)
				{
					_chestRotationTween.Kill();
				}

				if (_chestGlowTween != null)
				{
					_chestGlowTween.Kill();
				}

				if (value)
				{
					UnlockGlow.gameObject.SetActive(true);
					_chestRotationTween = TreasureMesh[1].transform.DOLocalRotate(UnlockRotation, 1f);
					Color glowColor = glowMaterial.GetColor("_Glow");
					glowColor.a = 1f;
					_chestGlowTween = glowMaterial.DOColor(glowColor, "_Glow", 1f).SetDelay(.5f);
				}
				else
				{
					_chestRotationTween = TreasureMesh[1].transform.DOLocalRotate(CloseRotation, 1f);
					Color glowColor = glowMaterial.GetColor("_Glow");
					glowColor.a = 0f;
					_chestGlowTween = glowMaterial.DOColor(glowColor, "_Glow", 1f).OnComplete(
							delegate
							{
								UnlockGlow.gameObject.SetActive(false);
							});
				}

				_chestRotationTween.SetUpdate(true);
				_chestGlowTween.SetUpdate(true);
			}
		}

		public void EmptyFx(bool value)
		{
			fxMaterial.SetFloat("_BlackAndWhite", value ? 1f : 0f);
			_emptyFxAlpha = value ? .7f : 1f;

			SetAlpha(1f);
		}

		/// <summary>
		/// Example: with the empty look on, value 1 gives alpha 0.7, and value 2 gives 1.4, which
		/// is clamped to 1.
		/// </summary>
		public void SetAlpha(float value)
		{
			_treasureColor.a = Mathf.Clamp01(value * _emptyFxAlpha);

			fxMaterial.SetColor("_Color", _treasureColor);

			for (int i = 0; i < SpriteRenderers.Length; i++)
				if (SpriteRenderers[i] != null)
					SpriteRenderers[i].color = _treasureColor;
		}

		/// <summary>
		/// Destroys the fx material copy made for this instance.
		/// </summary>
		protected virtual void OnDestroy()
		{
			if (fxMaterial != null)
				Destroy(fxMaterial);
		}

	}
}
