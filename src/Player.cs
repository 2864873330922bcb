/*
 * Runs the player's ship. While enabled, it subscribes to the static EventManager events and
 * removes the same handlers when disabled. Start publishes the object to the behavior-tree globals
 * and spawns either the account's current ship or a fixed ship for two story quests. It then
 * derives speed, crew and health from upgrades and registers the transform with EventManager as
 * player and ally. The overrides choose guns, projectiles, reload time and fire sounds from
 * upgrade data. FixedUpdate uses normal movement unless SetPullForce has stored a whirlpool pull,
 * which ResetSpeed clears.
 */
using BehaviorDesigner.Runtime;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using WelbeVel;
using WelbeVel.Utility;

public class Player : PlayerShip
{
	private GameObject flag;

	[Header("Sounds")]
	public AudioClip[] MainFire;

	public AudioClip[] FireYell;

	public AudioClip OpenSail;

	public AudioClip CloseSail;

	[Space]
	public AudioSource SailAudioSource;

	private List<Vector3> IndexDistanceDot = new List<Vector3>();

	private List<Transform> enemiesInCone = new List<Transform>();

	/// <summary>
	/// Zero means normal physics. Any other value sends FixedUpdate into the pull update toward
	/// whirlPoolPos.
	/// </summary>
	private float pullForce;

	private Vector3 whirlPoolPos;

	private float[] cooldowns = new float[4];

	private bool fastReload;

	private DG.Tweening.Tween ft;

	[HideInInspector]
	public float MaxCrew;

	private float fireRate;

	private Transform selectedEnemy;

	private Transform lastTarget;

	private Transform lastDestroyedTarget;

	private bool FirstTargetHasBeenSet;

	private bool ShowEnemyThatGotHit;

	private Transform camTransform;

	private int fireCounter;

	private bool shipSpottedPlayed;

	/// <summary>
	/// Next index into MainFire; SetSoundForSlot advances it.
	/// </summary>
	private int sound;

	/// <summary>
	/// Filled in InitializeShip by casting the ship object's ShipData.
	/// </summary>
	public PlayerShipData PlayerShipData
	{
		get;
		protected set;
	}

	/// <summary>
	/// Setting a new tween first kills the current one (without completing it), so at most one fade
	/// runs through this property.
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

	/// <summary>
	/// True while at least one transform is in enemiesInCone.
	/// </summary>
	public bool HasTarget
	{
		get
		{
			return this.enemiesInCone.Count > 0;
		}
	}

	public Player()
	{
	}

	/// <summary>
	/// The EventManager events are static, so the handlers added in OnEnable must be removed here.
	/// Otherwise a disabled player would keep receiving input and game events.
	/// </summary>
	protected override void OnDisable()
	{
		base.OnDisable();
		this.UnsubscribeFromLocalInputEvents();
	}

	protected virtual void EventManager_OnFireInput()
	{
	}

	/// <summary>
	/// Only Speed pickups act here. The boost passed on is Speed scaled by the pickup value, along
	/// with 10. For example, with Speed 40 and value 0.25, the boost is 10.
	/// </summary>
	public void EventManager_OnPickup(PickupType type, float value)
	{
		if (type == PickupType.Speed)
		{
			base.IncreaseSpeed(Speed * value, 10f);
		}
	}

	/// <summary>
	/// Answers OnRequestPlayer with this ship's transform.
	/// </summary>
	private Transform EventManager_OnRequestPlayer()
	{
		return base.transform;
	}

	/// <summary>
	/// Scales the Damage upgrade by weapon type: 1x for Torpedo, 1.5x for Missile and Airstrike,
	/// and 0 for anything else. For example, a Damage upgrade of 20 gives 30 for a missile.
	/// </summary>
	private float EventManager_OnRequestSpecialDamage(SpecialType item)
	{
		float specialDamage;
		switch (item)
		{
			case SpecialType.Torpedo:
				{
					specialDamage = base.CalcUpgrade(UpgradeSlotType.Damage) * 1f;
					break;
				}
			case SpecialType.Missile:
			case SpecialType.Airstrike:
				{
					specialDamage = base.CalcUpgrade(UpgradeSlotType.Damage) * 1.5f;
					break;
				}
			default:
				{
					specialDamage = 0f;
					break;
				}
		}
		return specialDamage;
	}

	/// <summary>
	/// Applies the new ammo type to every fireable at once.
	/// </summary>
	private void EventManager_OnProjectileTypeChanged(ProjectileType item)
	{
		for (int i = 0; i < this.fireables.Length; i++)
		{
			this.fireables[i].ProjectileType = item;
		}
	}

	/// <summary>
	/// Null targets are ignored. A non-null target is always remembered as lastTarget, but it only
	/// becomes the current target when nothing is in the cone.
	/// </summary>
	private void EventManager_OnTargetChanged(Transform item)
	{
		if (item != null)
		{
			this.lastTarget = item;
			if (this.enemiesInCone.Count == 0)
			{
				this.SetTarget(item);
			}
		}
	}

	protected override void FixedUpdate()
	{
		if (this.pullForce == 0f)
		{
			base.FixedUpdate();
		}
		else
		{
			base.FixedPullForceUpdate(this.pullForce, this.whirlPoolPos, base.transform.position);
		}
	}

	/// <summary>
	/// Deactivates the flag cloth, waits three end-of-frame steps, then activates it again.
	/// </summary>
	private IEnumerator FlagReset()
	{
		this.flag.SetActive(false);
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		this.flag.SetActive(true);
	}

	private void GetCam()
	{
		this.camTransform = Camera.main.transform;
	}

	protected override Fireable AddFireableComponent()
	{
		return base.gameObject.AddComponent<PlayerFireable>();
	}

	/// <summary>
	/// Only the two D slots (US_D and Jap_D) fire Scatter; every other slot fires Cannonball.
	/// </summary>
	protected override ProjectileType GetProjectileForSlot(SlotType slot)
	{
		ProjectileType projectileType = ProjectileType.Cannonball;
		if (slot == SlotType.US_D || slot == SlotType.Jap_D)
		{
			projectileType = ProjectileType.Scatter;
		}
		return projectileType;
	}

	/// <summary>
	/// Splits the Damage upgrade evenly across the guns; for example, 60 damage over 3 guns gives
	/// 20 each. Reload time starts at 0.5 and is lowered by the crew bonus for the ratio of current
	/// crew to the Crew upgrade, times CrewReloadBonus. The result is also stored in the fireRate
	/// field. Range is fixed at 400.
	/// </summary>
	protected override void GetGunValues(int gunCount, out float damage, out float fireRate, out float range)
	{
		damage = base.CalcUpgrade(UpgradeSlotType.Damage) / (float)gunCount;
		float baseReloadTime = 0.5f;
		float reloadTime = baseReloadTime - RewardManager.GetCrewBonus(base.ShipSaveStats.CurrentCrew / base.CalcUpgrade(UpgradeSlotType.Crew)) * Singleton<Database>.Instance.GlobalStats.CrewReloadBonus;
		fireRate = reloadTime;
		this.fireRate = fireRate;
		range = 400f;
	}

	protected override GameObject GetGunForSlot(SlotType slot, bool controllable)
	{
		ShipDataObject.GunSlot gunSlot = base.Data.GunSlots.Find((ShipDataObject.GunSlot x) => x.SlotType == slot);
		// The gun variant follows the gun upgrade: Default picks the first name, the next upgrades the second and third.
		int gunUpgradeIndex = Mathf.Max(0, Singleton<Database>.Instance.GunsUpgrades.FindIndex((GunModifiere x) => x.ID == Singleton<Account>.Instance.CurrentGunUpgradeId.Property));
		string gunName = string.Empty;
		// Golden only changes the Japanese A1, B1, B2, C and D slots, each to a fixed gold gun
		// that ignores the upgrade. Jap_A2 has no gold case.
		bool isGolden = this.PlayerShipData.Ability == global::PlayerShipData.SpecialAbility.Golden;
		switch (slot)
		{
			case SlotType.US_A1:
				{
					gunName = (gunUpgradeIndex == 0 ? "US_A1" : (gunUpgradeIndex == 1 ? "US_A2" : "US_A3"));
					break;
				}
			case SlotType.US_A2:
				{
					gunName = (gunUpgradeIndex == 0 ? "US_A1_V2" : (gunUpgradeIndex == 1 ? "US_A2_V2" : "US_A3_V2"));
					break;
				}
			case SlotType.US_B:
				{
					gunName = (gunUpgradeIndex == 0 ? "US_B1" : (gunUpgradeIndex == 1 ? "US_B2" : "US_B3"));
					break;
				}
			case SlotType.US_C:
				{
					gunName = (gunUpgradeIndex == 0 ? "US_C1" : (gunUpgradeIndex == 1 ? "US_C2" : "US_C3"));
					break;
				}
			case SlotType.US_D:
				{
					gunName = "US_D";
					break;
				}
			case SlotType.Jap_A1:
				{
					if (!isGolden)
					{
						gunName = (gunUpgradeIndex == 0 ? "Jap_A1" : (gunUpgradeIndex == 1 ? "Jap_A2" : "Jap_A3"));
						break;
					}
					else
					{
						gunName = "Jap_A1_Gold";
						break;
					}
				}
			case SlotType.Jap_A2:
				{
					gunName = (gunUpgradeIndex == 0 ? "Jap_A1_V2" : (gunUpgradeIndex == 1 ? "Jap_A2_V2" : "Jap_A3_V2"));
					break;
				}
			case SlotType.Jap_B1:
				{
					if (!isGolden)
					{
						gunName = (gunUpgradeIndex == 0 ? "Jap_B1" : (gunUpgradeIndex == 1 ? "Jap_B2" : "Jap_B3"));
						break;
					}
					else
					{
						gunName = "Jap_B1_Gold";
						break;
					}
				}
			case SlotType.Jap_B2:
				{
					if (!isGolden)
					{
						gunName = (gunUpgradeIndex == 0 ? "Jap_B1_V2" : (gunUpgradeIndex == 1 ? "Jap_B2_V2" : "Jap_B3_V2"));
						break;
					}
					else
					{
						gunName = "Jap_B2_Gold";
						break;
					}
				}
			case SlotType.Jap_C:
				{
					if (!isGolden)
					{
						gunName = (gunUpgradeIndex == 0 ? "Jap_C1" : (gunUpgradeIndex == 1 ? "Jap_C2" : "Jap_C3"));
						break;
					}
					else
					{
						gunName = "Jap_C1_Gold";
						break;
					}
				}
			case SlotType.Jap_D:
				{
					if (!isGolden)
					{
						gunName = "Jap_D";
						break;
					}
					else
					{
						gunName = "Jap_D_Gold";
						break;
					}
				}
			case SlotType.Ger_A:
				{
					gunName = "Ger_A";
					break;
				}
			case SlotType.Ger_B:
				{
					gunName = "Ger_B";
					break;
				}
			case SlotType.Ger_C:
				{
					gunName = "Ger_C";
					break;
				}
			default:
				{
					break;
				}
		}
		return Singleton<Database>.Instance.GetGun(gunName).Prefab;
	}

	protected override float GetMaxHealthImpactValue()
	{
		return 0.7f;
	}

	/// <summary>
	/// PlayerShipData is assigned before base.InitializeShip runs. Overrides in this class that
	/// read it during base initialization, such as GetGunForSlot reading Ability, therefore see the
	/// new ship's data.
	/// </summary>
	protected override void InitializeShip(ShipObject obj)
	{
		ShipDataObject shipData = obj.ShipData;
		this.PlayerShipData = (PlayerShipData)shipData;
		base.InitializeShip(obj);
		if (this.PlayerShipData == null)
		{
			Debug.LogError(string.Concat("Player ", base.ShipID, " ship does not have PlayerShipData:"));
		}
		// The flag is looked up once, as the first Cloth among the children, and then reused for
		// later ships.
		if (this.flag == null)
		{
			this.flag = base.GetComponentInChildren<Cloth>().gameObject;
		}
		this.ResetFlag();
		if (this.ShipInfo != null)
		{
			EventManager.SetZoom(this.ShipInfo.zoomDistance);
			// A skin is applied only when a skin ID is set and is not "Default". Assigning
			// sharedMaterial avoids creating a per-renderer material instance.
			if (this.ShipInfo.MeshRenderer != null && !string.IsNullOrEmpty(base.ShipSaveStats.SkinId) && base.ShipSaveStats.SkinId != "Default")
			{
				Database.Skin skinTexture = Singleton<Database>.Instance.GetSkin(base.ShipSaveStats.SkinId);
				this.ShipInfo.MeshRenderer.sharedMaterial = skinTexture.Material;
			}
		}
		// Every SpecialFireable on this object receives the current Damage upgrade.
		SpecialFireable[] components = base.GetComponents<SpecialFireable>();
		for (int i = 0; i < components.Length; i++)
		{
			components[i].InitializeSpecial(base.CalcUpgrade(UpgradeSlotType.Damage));
		}
	}

	/// <summary>
	/// Each hit starts a new copy of this coroutine. The two-second window of an earlier copy can
	/// therefore end while a later one is still running, clearing ShowEnemyThatGotHit early.
	/// </summary>
	private System.Collections.IEnumerator ForceShowEnemyThatGotHit()
	{
		this.SetTarget(this.lastTarget);
		this.ShowEnemyThatGotHit = true;
		yield return new WaitForSeconds(2f);
		this.ShowEnemyThatGotHit = false;
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		this.SubscribeToLocalInputEvents();
	}

	/// <summary>
	/// Hits on the player itself, and on transforms without EnemyHealth, are ignored.
	/// </summary>
	private void EventManager_OnEnemyHit(Transform enemy)
	{
		if (enemy != base.transform && enemy.GetComponent<EnemyHealth>() != null)
		{
			this.lastTarget = enemy;
			base.StartCoroutine(this.ForceShowEnemyThatGotHit());
		}
	}

	private void OnCollisionEnter(Collision col)
	{
		// Hull against a live enemy's hull: the ships lie alongside, so boarding can start.
		EnemyHealth enemy = col.transform.root.GetComponent<EnemyHealth>();
		if (enemy != null && enemy.IsAlive())
		{
			EventManager.BoardingTriggered(true, enemy);
		}
	}

	/// <summary>
	/// Unlike entering contact, leaving contact ends boarding for an enemy whether or not it is
	/// still alive.
	/// </summary>
	private void OnCollisionExit(Collision col)
	{
		EnemyHealth enemy = col.transform.root.GetComponent<EnemyHealth>();
		if (enemy != null)
		{
			EventManager.BoardingTriggered(false, enemy);
		}
	}

	/// <summary>
	/// The health value is not used. The first hit without a cached camera only caches Camera.main
	/// and does not shake. Later hits shake the camera for 0.7 seconds.
	/// </summary>
	private void OnHit(float health)
	{
		if (this.camTransform != null)
		{
			ShortcutExtensions.DOShakePosition(this.camTransform, 0.7f, 0.6f, 7, 90f, false, true);
		}
		else
		{
			this.GetCam();
		}
	}

	/// <summary>
	/// Reports speed as a fraction of Speed; for example, 17.5 of 35 is 0.5.
	/// </summary>
	protected override void OnSpeedChanged()
	{
		float playerSpeed = base.currentSpeed / Speed;
		EventManager.PlayerSpeedChanged(playerSpeed);
	}

	/// <summary>
	/// The coroutine is started by its name, so the string must match the FlagReset method name.
	/// </summary>
	public void ResetFlag()
	{
		base.StartCoroutine("FlagReset");
	}

	/// <summary>
	/// Besides stopping the ship, this clears any whirlpool pull so FixedUpdate returns to normal
	/// movement.
	/// </summary>
	public void ResetSpeed()
	{
		this.currentSpeed = 0f;
		this.pullForce = 0f;
	}

	public void SetPullForce(float force, Vector3 pos)
	{
		this.pullForce = force;
		this.whirlPoolPos = pos;
	}

	/// <summary>
	/// Does nothing until ShipSaveStats exists. MaxCrew is forced to at least 1 so the crew ratio
	/// below has a nonzero divisor. Speed is 35 plus a tenth of the Speed upgrade plus the scaled
	/// crew bonus; for example, an upgrade of 50 gives 40 before the bonus. Health restarts from
	/// the Hull upgrade times the player's health modifier.
	/// </summary>
	public void SetShipStats()
	{
		if (base.ShipSaveStats != null)
		{
			this.MaxCrew = base.CalcUpgrade(UpgradeSlotType.Crew);
			if (this.MaxCrew == 0f)
			{
				this.MaxCrew = 1f;
				Debug.LogError("Max crew should never be 0");
			}
			this.Speed = 35f + base.CalcUpgrade(UpgradeSlotType.Speed) / 10f + RewardManager.GetCrewBonus(base.ShipSaveStats.CurrentCrew / this.MaxCrew) * Singleton<Database>.Instance.GlobalStats.CrewSpeedBonus;
			float hullHealth = base.CalcUpgrade(UpgradeSlotType.Hull);
			PlayerHealth playerHealth = base.GetComponent<PlayerHealth>();
			playerHealth.StartHealth = hullHealth;
			playerHealth.StartCrew = (int)this.MaxCrew;
			playerHealth.ResetHealth(hullHealth * PlayerData.GetHealthModifier(), (float)base.ShipSaveStats.CurrentCrew);
		}
	}

	protected override void SetShipLayer(GameObject go)
	{
		UtilityFunctions.SetLayerRecursively(go, LayerMask.NameToLayer("Player"), -1);
	}

	/// <summary>
	/// Cycles through MainFire in order regardless of slot; with three clips it gives 0, 1, 2, 0
	/// and so on. MainFire must hold at least one clip.
	/// </summary>
	protected override AudioClip SetSoundForSlot(SlotType slot)
	{
		AudioClip mainFire = this.MainFire[this.sound];
		this.sound++;
		if (this.sound == this.MainFire.Length)
		{
			this.sound = 0;
		}
		return mainFire;
	}

	private void SetTarget(Transform target)
	{
	}

	/// <summary>
	/// Stores this GameObject in the behavior-tree global variable "Player", where AI trees can
	/// read it.
	/// </summary>
	private void SetupPlayerForAI()
	{
		GlobalVariables.Instance.SetVariable("Player", (SharedGameObject)base.gameObject);
	}

	protected override void Start()
	{
		base.Start();
		this.SetupPlayerForAI();
		// Story quests 1 and 2 always spawn "Erie". Every other case, including non-story enemies
		// and no enemy at all, spawns the account's current ship.
		if (PlayerData.CurrentEnemy == null || !PlayerData.CurrentEnemy.IsStoryQuest)
		{
			this.SpawnShip(Singleton<Database>.Instance.GetShip(Singleton<Account>.Instance.CurrentShipId.Property).ID);
		}
		else
		{
			switch (QuestManager.StoryQuest.StoryQuestID)
			{
				case StoryQuestID.StoryQuest1:
				{
					this.SpawnShip("Erie");
					break;
				}
				case StoryQuestID.StoryQuest2:
				{
					this.SpawnShip("Erie");
					break;
				}
			    default:
				{
					this.SpawnShip(Singleton<Database>.Instance.GetShip(Singleton<Account>.Instance.CurrentShipId.Property).ID);
					break;
				}
			}
		}
		
		// Stats and registration come after the spawn, so they use the ship that was just chosen.
		this.SetShipStats();
		EventManager.RegisterPlayer(base.transform);
		EventManager.RegisterAlly(base.transform);
		// The power-up state is read once, here. A power-up activated later does not change this
		// field.
		this.fastReload = Singleton<PowerUpsManager>.Instance.HasActivePowerUp(PowerUpType.FasterReload);
	}

	/// <summary>
	/// Each handler added here has a matching removal in UnsubscribeFromLocalInputEvents. Keep the
	/// two lists in step when adding events.
	/// </summary>
	protected virtual void SubscribeToLocalInputEvents()
	{
		EventManager.OnPickup += new EventManager.GenericDoubleDelegate<PickupType, float>(this.EventManager_OnPickup);
		EventManager.OnRequestPlayer += new EventManager.GenericReturn<Transform>(EventManager_OnRequestPlayer);
		EventManager.OnFireInput += new EventManager.Event(this.EventManager_OnFireInput);
		EventManager.OnAmmoTypeChanged += new EventManager.GenericDelegate<ProjectileType>(this.EventManager_OnProjectileTypeChanged);
		EventManager.OnPlayerHealthChanged += new EventManager.GenericDelegate<float>(this.OnHit);
		EventManager.OnTargetChanged += new EventManager.GenericDelegate<Transform>(this.EventManager_OnTargetChanged);
		EventManager.OnEnemyHit += new EventManager.GenericDelegate<Transform>(this.EventManager_OnEnemyHit);
		EventManager.OnRequestSpecialDamage += new EventManager.ReturnDelegate<float, SpecialType>(this.EventManager_OnRequestSpecialDamage);
		EventManager.OnBrakeInputChanged += new EventManager.GenericDelegate<float>(this.OnBrakeInputChanged);
		EventManager.OnSteeringInputChanged += new EventManager.GenericDelegate<float>(this.OnSteeringInputChanged);
		EventManager.OnThrottleInputChanged += new EventManager.GenericDelegate<float>(this.OnThrottleInputChanged);
	}

	protected virtual void UnsubscribeFromLocalInputEvents()
	{
		EventManager.OnPickup -= new EventManager.GenericDoubleDelegate<PickupType, float>(this.EventManager_OnPickup);
		EventManager.OnRequestPlayer -= new EventManager.GenericReturn<Transform>(EventManager_OnRequestPlayer);
		EventManager.OnFireInput -= new EventManager.Event(this.EventManager_OnFireInput);
		EventManager.OnAmmoTypeChanged -= new EventManager.GenericDelegate<ProjectileType>(this.EventManager_OnProjectileTypeChanged);
		EventManager.OnPlayerHealthChanged -= new EventManager.GenericDelegate<float>(this.OnHit);
		EventManager.OnTargetChanged -= new EventManager.GenericDelegate<Transform>(this.EventManager_OnTargetChanged);
		EventManager.OnEnemyHit -= new EventManager.GenericDelegate<Transform>(this.EventManager_OnEnemyHit);
		EventManager.OnRequestSpecialDamage -= new EventManager.ReturnDelegate<float, SpecialType>(this.EventManager_OnRequestSpecialDamage);
		EventManager.OnBrakeInputChanged -= new EventManager.GenericDelegate<float>(this.OnBrakeInputChanged);
		EventManager.OnSteeringInputChanged -= new EventManager.GenericDelegate<float>(this.OnSteeringInputChanged);
		EventManager.OnThrottleInputChanged -= new EventManager.GenericDelegate<float>(this.OnThrottleInputChanged);
	}
}
