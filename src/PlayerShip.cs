/*
 * Player-side ship behavior. Input events arrive as deltas that are added to clamped throttle,
 * brake and steering values. Each Update also tilts and bobs the child ShipObject to show banking
 * and rocking, scaled by speed. Ram collisions are limited to one per second and are reported with
 * a strength taken from velocity.
 */
using DG.Tweening;
using UnityEngine;
using WelbeVel;

public class PlayerShip : CharacterShip
{
	[Header("Bank")]
	public Transform ShipObject;

	public float MaxSideBank = 10f;

	public float MaxForwardBank = 3f;

	public float ForwardBankSpeed = 1f;

	public float SideBankSpeed = 10f;

	public AnimationCurve BankCurve;

	private float currentSideBank;

	private float currentForwardBank;

	private float currentBuoyancy;

	private float forwardBankDir = 1f;

	private Vector3 _localPosition = Vector3.zero;

	public override bool IsPlayerController
	{
		get
		{
			return true;
		}
	}

	public PlayerShip()
	{
	}

	private void Bank()
	{
		// Side tilt targets 10 degrees times the inverted steering. Returning toward a smaller
		// tilt moves five times faster than leaning in.
		float targetSideBank = 10f * -this.steerInput;
		if (targetSideBank != this.currentSideBank)
		{
			float sideBankSpeed = (Mathf.Abs(targetSideBank) > Mathf.Abs(this.currentSideBank) ? this.SideBankSpeed : this.SideBankSpeed * 5f);
			this.currentSideBank = Mathf.MoveTowards(this.currentSideBank, targetSideBank, Time.deltaTime * sideBankSpeed);
		}
		// Ranges from 0.3 when stopped to 1.3 at or above Speed, so the ship still rocks gently at
		// rest.
		float speedFactor = 0.3f + Mathf.Clamp01(Mathf.Abs(this.currentSpeed) / this.Speed);
		float forwardBankSpeed = this.ForwardBankSpeed * speedFactor;
		float maxForwardBank = this.MaxForwardBank * this.forwardBankDir * speedFactor;
		if (maxForwardBank != this.currentForwardBank)
		{
			this.currentForwardBank = Mathf.MoveTowards(this.currentForwardBank, maxForwardBank, Time.deltaTime * speedFactor * forwardBankSpeed);
		}
		else
		{
			// Reaching the forward tilt target flips its sign, so the bow keeps rocking back and
			// forth. The buoyancy target below follows the same direction.
			this.forwardBankDir = this.forwardBankDir * -1f;
		}
		float targetBuoyancy = 0.5f * this.forwardBankDir * speedFactor;
		if (targetBuoyancy != this.currentBuoyancy)
		{
			this.currentBuoyancy = Mathf.MoveTowards(this.currentBuoyancy, targetBuoyancy, Time.deltaTime * forwardBankSpeed * speedFactor * 0.5f);
		}
		// The curve is sampled at how far the current forward tilt is toward its target, as a
		// value from 0 to 1, and scales both pitch and vertical offset.
		float bankCurveFactor = this.BankCurve.Evaluate(Mathf.Abs(this.currentForwardBank / maxForwardBank));
		this.ShipObject.localEulerAngles = new Vector3(bankCurveFactor * this.currentForwardBank, this.ShipObject.localEulerAngles.y, this.currentSideBank);
		this._localPosition = new Vector3(this._localPosition.x, bankCurveFactor * this.currentBuoyancy, this._localPosition.z);
		this.ShipObject.localPosition = this._localPosition;
	}

	protected override void OnRamCollisionEvent(Collision col, Vector3 point)
	{
		// Rams within one second of the last one are ignored, and only roots with a Ship component
		// count. The reported strength is 0.2 times the velocity's z component.
		if (Time.time - base.lastRamTime > 1f)
		{
			Ship ship = col.transform.root.GetComponent<Ship>();
			if (ship != null)
			{
				base.OnRamCollisionEvent(col, point);
				EventManager.ShipRammed(base.Rigidbody.velocity.z * 0.2f);
			}
		}
	}

	/// <summary>
	/// Inputs are deltas. Throttle and brake stay within 0 to 1, and steering within -1 to 1.
	/// </summary>
	protected virtual void OnThrottleInputChanged(float input)
	{
		base.throttleInput = Mathf.Clamp01(base.throttleInput + input);
	}

	protected virtual void OnBrakeInputChanged(float input)
	{
		base.brakeInput = Mathf.Clamp01(base.brakeInput + input);
	}

	protected virtual void OnSteeringInputChanged(float input)
	{
		base.steerInput = Mathf.Clamp(base.steerInput + input, -1f, 1f);
	}

	protected override void Start()
	{
		base.Start();
	}

	protected override void Update()
	{
		base.Update();
		this.Bank();
	}
}
