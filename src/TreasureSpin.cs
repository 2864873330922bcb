/*
 * Shows the one treasure model in Treasures whose id matches: Awake uses
 * PlayerData.CurrentTreasureID, and SetTreasure uses a given id and resets the rotation. Update
 * then turns rotationPivot from the touch panel's horizontal force. It does nothing until
 * TweenComplete is called or SetTreasure has run. Treasures with DoSpin keep turning, while the
 * others tilt to an angle within 80 degrees either way.
 */
using UnityEngine;
using DG.Tweening;

public class TreasureSpin : MonoBehaviour
{
    [SerializeField]
    private Transform rotationPivot;
    [SerializeField]
    private Treasure[] Treasures;
    [SerializeField]
    private DOTweenAnimation[] SpinTweens;

    [SerializeField]
    private TouchPanelUniform touchPanel;

    bool tweenComplete;
    bool doSpin;
    bool ignoreTween;

    [SerializeField] private float rotationFactor = 1000;
    [SerializeField] private float maxRotationSpeed = 1f;

    private float maxAngleLocked = 80f;
    private float lockedRotationFactor = -5000f;

    void Awake()
    {
        tweenComplete = false;
        doSpin = true;

        for (int i = 0; i < Treasures.Length; i++)
        {
            if(Treasures[i].TreasureID == PlayerData.CurrentTreasureID)
            {
                if(Treasures[i].TreasureObject != null)
				{
                    Treasures[i].TreasureObject.SetActive(true);
                }

                for (int j = 0; j < SpinTweens.Length; j++)
                {
                    // Spinning treasures have their tweens stopped and get input at once; the
                    // others let the tweens play and wait for TweenComplete.
                    if (Treasures[i].DoSpin)
					{
                        SpinTweens[j].DORewind();
                        SpinTweens[j].DOPause();

                        SpinTweens[j].enabled = false;
                    }
                }

                // If no treasure matches, tweenComplete stays false and doSpin stays true, so
                // Update waits for TweenComplete.
                tweenComplete = Treasures[i].DoSpin;
                doSpin = Treasures[i].DoSpin;
            }
            else
			{
                if (Treasures[i].TreasureObject != null)
				{
                    Treasures[i].TreasureObject.SetActive(false);
                }
            }
		}
    }

    public void SetTreasure(TreasureID treasureID)
	{
        // Nothing sets ignoreTween back to false, so after this call Update runs without waiting
        // for TweenComplete.
        ignoreTween = true;
        doSpin = true;

        ResetRotation();

        for (int j = 0; j < SpinTweens.Length; j++)
        {
            SpinTweens[j].DORewind();
            SpinTweens[j].DOPause();

            SpinTweens[j].enabled = false;
        }

        for (int i = 0; i < Treasures.Length; i++)
        {
            if (Treasures[i].TreasureID == treasureID)
            {
                if (Treasures[i].TreasureObject != null)
                {
                    Treasures[i].TreasureObject.SetActive(true);
                }

                doSpin = Treasures[i].DoSpin;
            }
            else
            {
                if (Treasures[i].TreasureObject != null)
                {
                    Treasures[i].TreasureObject.SetActive(false);
                }
            }
        }
    }

    public void TweenComplete()
	{
        tweenComplete = true;
	}

    public void ResetRotation()
	{
        rotationPivot.localEulerAngles = new Vector3(0, 0, 0);
        touchPanel.ResetForce();
    }

    void Update()
    {
        if ((!tweenComplete && !ignoreTween) || touchPanel == null) { return; }

        if (doSpin)
		{
            // Squares the force, keeps its sign, then clamps the per-frame turn. With
            // rotationFactor 1000, a force of 0.02 adds 0.4 degrees, and 0.05 gives 2.5, held to
            // maxRotationSpeed 1.
            float rot = Mathf.Clamp((touchPanel.Force.x * touchPanel.Force.x) * Mathf.Sign(touchPanel.Force.x) * rotationFactor, -maxRotationSpeed, maxRotationSpeed);

            rotationPivot.localEulerAngles = new Vector3(0, rotationPivot.localEulerAngles.y + rot, 0);

        }
        else
		{
            // Locked treasures get an angle, not a turn rate. A force of 0.01 gives -50 degrees,
            // and 0.02 gives -100, clamped to -80.
            rotationPivot.localEulerAngles = new Vector3(0, Mathf.Clamp((touchPanel.Force.x * lockedRotationFactor), -maxAngleLocked, maxAngleLocked), 0);
        }
    }

    [System.Serializable]
    class Treasure
	{
        public TreasureID TreasureID;
        public GameObject TreasureObject;
        public bool DoSpin = true;
    }
}
