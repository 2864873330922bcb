/*
 * A simpler player-controlled ship variant. Guns come only from the below-deck flag, HullCannon
 * for below deck and DeckCannon otherwise. Every slot fires cannonballs through a PlayerFireable.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;

public class PlayerController : PlayerShip
{
	public AudioClip[] FireYell;

	protected SlotType curFireDirection;

	protected int fireCounter;

	protected float lastFade;

	protected bool tweeningFade;

	protected Transform curTarget;

	protected float lastYaw = -1f;

	protected float[] cooldowns = new float[] { 0f, 0f, 0f, 0f };

	protected List<Transform> enemiesInCone = new List<Transform>();

	private DG.Tweening.Tween ft;

	protected float fireRate;

	protected bool fastReload;

	/// <summary>
	/// Setting a new tween kills the previous one first, so only one fade tween is held.
	/// </summary>
	private DG.Tweening.Tween fadeTween
	{
		get
		{
			return this.ft;
		}
		set
		{
			DG.Tweening.Tween tween = this.ft;
			if (tween != null)
			{
				TweenExtensions.Kill(tween, false);
			}
			this.ft = value;
		}
	}

	public override bool IsPlayerController
	{
		get
		{
			return true;
		}
	}

	protected virtual void OnFireInput()
	{
	}

	protected override GameObject GetGunForSlot(SlotType slot, bool belowDeck)
	{
		GameObject prefab = null;
		if (belowDeck)
		{
			prefab = Singleton<Database>.Instance.GetGun("HullCannon").Prefab;
		}
		else
		{
			prefab = Singleton<Database>.Instance.GetGun("DeckCannon").Prefab;
		}
		return prefab;
	}
	protected override Fireable AddFireableComponent()
	{
        
		return base.gameObject.AddComponent<PlayerFireable>();
	}

	protected override ProjectileType GetProjectileForSlot(SlotType slot)
	{
		return ProjectileType.Cannonball;
	}

	/// <summary>
	/// Damage is 1 split across the guns, and fireRate grows by 0.5 per gun. For example, 4 guns
	/// give 0.25 damage each and a fireRate of 4.5. Range is fixed at 400.
	/// </summary>
	protected override void GetGunValues(int gunCount, out float damage, out float fireRate, out float range)
	{
		damage = 1 / (float)gunCount;
		fireRate = 2.5f + (float)gunCount * 0.5f;
		this.fireRate = fireRate;
		range = 400f;
	}
}
