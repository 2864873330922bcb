/*
 * Drives a flippable UI reward card. Awake gives the card image its own material carrying the
 * mask, front and back sprites. Update hides text, icon and glow while the card shows its back,
 * and copies the animator-driven CardGlow into the glow material every frame. The button opens the
 * card once per enable: OnOpenCard sets the Open flag, plays a sound after 0.3 s, raises
 * OnCardOpen and detaches itself. Setters fill title, icon, amount and glow color, each skipping a
 * missing reference.
 */
using System;
using DG.Tweening;
using UnityEngine;
using WelbeVel.Audio;
using WelbeVel.UI;
using WelbeVel.Utility;

namespace WelbeVel.MiniGames.Treasury
{
    public class Cardfx : MonoBehaviour
    {
        [Header("UI")]
        public UnityEngine.UI.Text TitleText;
        public UnityEngine.UI.Text AmountText;
        public UnityEngine.UI.Image IconImage;
        public UnityEngine.UI.Image CardImage;
        public MeshUI GlowMeshUI;
        public UIButton CardButton;

        [Header("Card info")]
        public Sprite FrontTexture;
        public Sprite BackTexture;
        public Sprite Mask;
        public Camera Camera;

        protected bool _faceCamera;
        /// <summary>
        /// Forces the first Update with a camera to apply visibility even when camFront matches the
        /// default false of _faceCamera.
        /// </summary>
        private bool _facingApplied;

        [Header("Animator")]
        public Animator Animator;
        [Header("Audio")]
        public AudioClip OpenSound;
        public AudioClip IntroSound;
        [Header("These variables are called by the animator")]
        public float CardGlow;
        public Action OnCardOpen;

        public bool IsOpen { get; protected set; }

        private Material cardMat;

        protected virtual void Awake()
        {
            if (GlowMeshUI != null)
            {
                // Copied per card so setting _scale or _Color here leaves the source material
                // unchanged.
                GlowMeshUI.Materials[0] = new Material(GlowMeshUI.Materials[0]);
            }
            // Per-card copy of the image material, destroyed in OnDestroy.
            cardMat = Instantiate(CardImage.material);
            CardImage.sprite = null;
            cardMat.SetSprite("_Mask", Mask);
            cardMat.SetSprite("_MainTex", FrontTexture);
            cardMat.SetSprite("_BackTex", BackTexture);
            CardImage.material = cardMat;
        }

        protected virtual void OnDestroy()
        {
            Destroy(cardMat);
        }

        protected virtual void Update()
        {
            if (Camera != null)
            {
                // Same facing gives 1 and fully reversed gives -1, so the back counts as showing
                // once the angle exceeds about 127 degrees (dot below -0.6).
                bool camFront = Vector3.Dot(Camera.transform.forward, transform.forward) > -0.6f;
                // Visibility is toggled only on the first check and when the side changes, not
                // every frame.
                if (!_facingApplied || _faceCamera != camFront)
                {
                    _facingApplied = true;
                    _faceCamera = camFront;
                    if (TitleText != null) TitleText.gameObject.SetActive(camFront);
                    if (AmountText != null) AmountText.gameObject.SetActive(camFront);
                    if (IconImage != null) IconImage.gameObject.SetActive(camFront);
                    if (GlowMeshUI != null) GlowMeshUI.gameObject.SetActive(camFront);
                }
            }
            if (GlowMeshUI != null)
            {
                // CardGlow is animated by the Animator, so its current value is pushed to the
                // shader each frame.
                GlowMeshUI.Materials[0].SetFloat("_scale", CardGlow);
            }
        }

        protected void OnEnable()
        {
            if (CardButton != null)
            {
                CardButton.onClick.AddListener(OnOpenCard);
            }
        }

        protected void OnDisable()
        {
            // Clears the open state and both animator flags, so a re-enabled card starts unopened
            // and without its intro.
            IsOpen = false;
            Animator.SetBool("Open", false);
            Animator.SetBool("Intro", false);
            if (CardButton != null)
            {
                CardButton.onClick.RemoveListener(OnOpenCard);
            }
        }

        public virtual void PlayCardIntro()
        {
            Singleton<AudioManager>.Instance.PlayOneShot(IntroSound);
            Animator.SetBool("Intro", true);
        }

        public virtual void OnOpenCard()
        {
            IsOpen = true;
            Animator.SetBool("Open", true);
            // Only the sound waits 0.3 s through DOTween; the flag, OnCardOpen and listener
            // removal happen at once.
            DOVirtual.DelayedCall(0.3f, () => {
                Singleton<AudioManager>.Instance.PlayOneShot(OpenSound);
            });
            if (OnCardOpen != null)
            {
                OnCardOpen();
            }
            if (CardButton != null)
            {
                // Further clicks no longer reopen the card; OnEnable adds the listener back.
                CardButton.onClick.RemoveListener(OnOpenCard);
            }
        }

        public virtual void SetCardColor(Vector4 color)
        {
            if (GlowMeshUI != null)
            {
                GlowMeshUI.Materials[0].SetVector("_Color", color);
            }
        }

        public virtual void SetTitle(string value)
        {
            if (TitleText != null)
            {
                TitleText.text = value;
            }
        }

        public virtual void SetIcon(Sprite sprite)
        {
            if (IconImage != null)
            {
                IconImage.sprite = sprite;
            }
        }

        public virtual void SetAmount(int value)
        {
            if (AmountText != null)
            {
                // Zero hides the label: SetAmount(0) hides it, while SetAmount(5) shows "5".
                AmountText.gameObject.SetActive(value != 0);
                AmountText.text = value.ToString();
            }
        }

        public virtual void SetAmountText(string text)
        {
            if (AmountText != null)
            {
                // Null or empty text hides the label, though the text is still assigned.
                AmountText.gameObject.SetActive(!string.IsNullOrEmpty(text));
                AmountText.text = text;
            }
        }
    }
}
