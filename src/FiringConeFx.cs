/*
 * Shows four firing-direction cones that share one pulsing, tinted material, and re-raises their
 * trigger enter and exit events as its own UnityEvents. Awake hides the cones, wires the four
 * TriggerEvents and gives the cones a private copy of the material. SetPulse tweens the pulse
 * weight, and Update drives the shader offset and colour each frame from time and that weight. The
 * base SetCone only records the slot, and subclasses can extend it.
 */
using UnityEngine;
using DG.Tweening;

public class FiringConeFx : MonoBehaviour
{
    public Material ConeMaterial;
    public float Speed = 1;

    [Space]
    public Color Color1 = Color.white;
    public Color Color2 = Color.white;

    public float PulseSpeed = 1;

    public float Min;
    public float Max;

    public Transform FrontCone;
    public Transform BackCone;
    public Transform LeftCone;
    public Transform RightCone;

    [Header ("TriggerEvents")]
    public TriggerEvents FrontTrigger;
    public TriggerEvents BackTrigger;
    public TriggerEvents LeftTrigger;
    public TriggerEvents RightTrigger;

    [Header("Events")]
    public TriggerEvents.TriggeredObjectEvent OnObjectEnteredTriggerEvent;
    public TriggerEvents.TriggeredObjectEvent OnObjectExitedTriggerEvent;

    protected float _currentAlpha = 1f;
    protected float _pulseAlpha;

    protected SlotType _curFireDirection;

    protected bool _pulse;
    protected Tweener _pulseTweener;

    public virtual void SetCone(SlotType slot)
    {
        _curFireDirection = slot;
    }

    public virtual void Awake()
    {
        FrontCone.gameObject.SetActive(false);
        BackCone.gameObject.SetActive(false);
        LeftCone.gameObject.SetActive(false);
        RightCone.gameObject.SetActive(false);

        FrontTrigger.OnObjectEnteredTriggerEvent.AddListener(OnObjectEntered);
        BackTrigger.OnObjectEnteredTriggerEvent.AddListener(OnObjectEntered);
        LeftTrigger.OnObjectEnteredTriggerEvent.AddListener(OnObjectEntered);
        RightTrigger.OnObjectEnteredTriggerEvent.AddListener(OnObjectEntered);

        FrontTrigger.OnObjectExitedTriggerEvent.AddListener(OnObjectExit);
        BackTrigger.OnObjectExitedTriggerEvent.AddListener(OnObjectExit);
        LeftTrigger.OnObjectExitedTriggerEvent.AddListener(OnObjectExit);
        RightTrigger.OnObjectExitedTriggerEvent.AddListener(OnObjectExit);

        // A per-instance copy, so colour changes do not alter the material asset or other cone
        // sets; all four cones here share this copy.
        ConeMaterial = new Material(ConeMaterial);
        FrontCone.GetComponent<Renderer>().sharedMaterial = ConeMaterial;
        BackCone.GetComponent<Renderer>().sharedMaterial = ConeMaterial;
        LeftCone.GetComponent<Renderer>().sharedMaterial = ConeMaterial;
        RightCone.GetComponent<Renderer>().sharedMaterial = ConeMaterial;
    }

    protected void OnDestroy()
    {
        // Mirrors the wiring in Awake, so the triggers stop calling back into this component once
        // it is destroyed.
        FrontTrigger.OnObjectEnteredTriggerEvent.RemoveListener(OnObjectEntered);
        BackTrigger.OnObjectEnteredTriggerEvent.RemoveListener(OnObjectEntered);
        LeftTrigger.OnObjectEnteredTriggerEvent.RemoveListener(OnObjectEntered);
        RightTrigger.OnObjectEnteredTriggerEvent.RemoveListener(OnObjectEntered);

        FrontTrigger.OnObjectExitedTriggerEvent.RemoveListener(OnObjectExit);
        BackTrigger.OnObjectExitedTriggerEvent.RemoveListener(OnObjectExit);
        LeftTrigger.OnObjectExitedTriggerEvent.RemoveListener(OnObjectExit);
        RightTrigger.OnObjectExitedTriggerEvent.RemoveListener(OnObjectExit);
    }

    protected void OnObjectEntered(Transform trans)
    {
        // The event is a public field and may be unassigned, hence the null check.
        if (OnObjectEnteredTriggerEvent != null)
        {
            OnObjectEnteredTriggerEvent.Invoke(trans);
        }
    }

    protected void OnObjectExit(Transform trans)
    {
        if (OnObjectExitedTriggerEvent != null)
        {
            OnObjectExitedTriggerEvent.Invoke(trans);
        }
    }

    public void SetFadeValue(float angle)
    {
    }

    public void SetPulse(bool value)
    {
        // Repeated calls with the same value leave the running tween alone.
        if(_pulse == value)
        {
            return;
        }

        _pulse = value;

        if (_pulseTweener != null)
        {
            // Kill(false) stops the tween without completing it, so _pulseAlpha stays where it
            // was.
            _pulseTweener.Kill(false);
        }

        if (value)
        {
            // Starts from the current weight, so reversing mid-fade continues smoothly over one
            // second.
            _pulseTweener = DOVirtual.Float(_pulseAlpha, 1f, 1f, x => _pulseAlpha = x);
        }
        else
        {
            _pulseTweener = DOVirtual.Float(_pulseAlpha, 0f, 1f, x => _pulseAlpha = x);
        }
    }

    private float GetConeFadeValue(float current, float min, float max)
    {
        float FadeAngle = 50;

        if (current < min + FadeAngle)
        {
            return Mathf.Clamp01((current - min) / FadeAngle);
        }

        if (current > max - FadeAngle)
        {
            return Mathf.Clamp01(1f - (current - (max - FadeAngle)) / FadeAngle);
        }

        return 1f;
    }

    protected virtual void Update()
    {
        if (ConeMaterial != null)
        {
            if (ConeMaterial != null)
            {
                // Cycles from Min up to Min+Max. For example, Min 0.2 and Max 2 runs from 0.2 to
                // 2.2, then jumps back to 0.2.
                ConeMaterial.SetFloat("_PulseOffset", Min + Mathf.Repeat(Time.time, Max));
            }

            Color col;

            // The cosine wave is mapped to 0..1 and then clamped to 0.5..1, so it rests at 0.5 for
            // half of each cycle.
            float alpha = Mathf.Clamp((Mathf.Cos(Time.time * PulseSpeed) + 1f) * 0.5f, 0.5f, 1f);

            // A pulse weight of 0 keeps Color1; a weight of 1 swings between the Color1–Color2
            // midpoint and Color2.
            col = Color.Lerp(Color1, Color2, alpha * _pulseAlpha);

            Color zero = col;
            zero.a = 0f;
            // Only alpha fades: _currentAlpha 1 keeps the colour, 0 makes it fully transparent
            // with the same RGB.
            col = Color.Lerp(zero, col, _currentAlpha);

            ConeMaterial.SetColor("_Color", col);

        }
    }
}
