/*
 * Base weapon slot for a ship: a list of guns, projectile data from the Database, and damage,
 * fire-rate and range values set from outside. OnMyGunUpdated runs in Start, loads the shell and
 * counts the barrels. OnFireCommand checks the projectile type, then Attack spawns one shell per
 * barrel of every gun that is ready, splitting the damage evenly. When the projectile has no
 * shell, Attack damages the target directly instead. Subclasses override the spawn, layer,
 * gun-choice and fire hooks.
 */
using System.Collections.Generic;
using UnityEngine;
using WelbeVel;

public class Fireable : MonoBehaviour
{
    public SlotType SlotType;
    public ProjectileType ProjectileType;
    public bool Controllable;
    public List<Gun> Guns = new List<Gun>();

	protected ProjectileData projectile;

    public CharacterShip Controller;
    private Transform controller;

    protected GameObject shell;
    protected float fireRate;
    protected float damage;
    protected float range;
    protected float damageIncrease;

    public AudioClip FireClip;
    private int barrelAmount;
    protected float lastAttackTime = -Mathf.Infinity;

    public LayerMask FireLayer;
    protected Transform curTarget;
    protected Vector3 _up;
    protected Transform _transform;

    [HideInInspector] public bool fireing;
    [HideInInspector] public bool changedBullet;
    [HideInInspector] public ProjectileType buffer;


    protected virtual void Awake()
    {
        _transform = transform;
    }

    protected virtual void Start()
    {
        _up = new Vector3(0, 2, 0);

        OnMyGunUpdated();
    }

    public void OnMyGunUpdated()
    {
        // With no projectile type, the shell and barrel count keep their old values.
        if (ProjectileType == ProjectileType.None)
        {
            return;
        }

        projectile = Singleton<Database>.Instance.GetProjectile(ProjectileType);

        if (projectile == null)
        {
            return;
        }

        shell = projectile.Shell;

        // The barrel count is the total of FirePositions over all guns; 3 guns with 2 each gives
        // 6.
        barrelAmount = 0;
        for (int g = 0; g < Guns.Count; g++)
        {
            for (int i = 0; i < Guns[g].FirePositions.Length; i++)
            {
                barrelAmount++;
            }
        }
    }

    public void SetGunValues(float d, float f, float r)
    {
        // Argument order is damage, fire rate, range.
        damage = d;
        fireRate = f;
        range = r;
    }

    protected void IncreaseDamage(float amount, float time)
    {
        // Each call schedules its own reset, so the earliest pending reset clears whatever boost
        // is current at that moment.
        damageIncrease = amount;
        Invoke("ResetDamage", time);
    }

    private void ResetDamage()
    {
        damageIncrease = 0f;
    }

	public virtual void FireCommand()
	{
       
    }

    protected virtual void OnFireCommand(Vector3 targetPosition, Transform target = null, bool noSpread = false)
    {
        if (ProjectileType == ProjectileType.None)
        {
            return;
        }

        Attack(targetPosition, target, noSpread);
    }

    protected virtual void Attack(Vector3 targetPosition, Transform target = null, bool noSpread = false)
    {
        bool didAttack = false;
        // Example: damage 60 with a boost of 0 and 6 barrels gives 10 per shell. With no barrels,
        // float division gives Infinity or NaN rather than an exception.
        float shellDamage = (damage + damageIncrease) / barrelAmount;

        for (int i = 0; i < Guns.Count; i++)
        {
            // The gun decides readiness from fireRate; a gun that is not ready also skips Fire.
            if (CanAttack(Guns[i]) == false)
            {
                continue;
            }

            if (projectile.Shell != null)
            {
                for (int p = 0; p < Guns[i].FirePositions.Length; p++)
                {
                    Projectile projectile = SpawnProjectile().GetComponent<Projectile>();
                    projectile.transform.position = Guns[i].FirePositions[p].position;
                    // Without noSpread, the aim lands within 10 units of a point 10 above the
                    // target.
                    Vector3 spread = noSpread == true ? Vector3.zero : UnityEngine.Random.insideUnitSphere * 10f + Vector3.up * 10f;
                    projectile.SetProjectile(Guns[i].FirePositions[p], targetPosition + spread, shellDamage, false, OnHitEnemy);

                    didAttack = true;
                }
            }
            else if (target != null)
            {
                // With no shell, damage goes straight to the target once per ready gun, not once
                // per barrel.
                Health health = target.GetComponent<Health>();

                if(health != null)
                {
                    health.Damage(shellDamage);
                }
               
            }

            // Fire runs for every ready gun, even when neither branch did anything.
            Guns[i].Fire();

        }

        // The sound and OnGunFired happen only when shells were spawned, not for direct damage.
        if (didAttack == true)
        {
            OnGunFired();
            // Full volume with a random pitch between 0.5 and 1.4.
            PlaySound(1f, UnityEngine.Random.Range(0.5f, 1.4f));
        }
    }

    private Vector3 ClampDirection(Vector3 forward, Vector3 v3)
    {
        v3.x = Mathf.Clamp(v3.x, forward.x - 0.1f, forward.x + 0.1f);
        v3.z = Mathf.Max(v3.z, forward.z - 0.1f);

        return v3;
    }

    protected virtual List<Gun> GetGunsToFire()
    {
        return new List<Gun>(Guns);
    }

    protected virtual void AttackDone()
    { 
    }

    protected virtual void OnAttackComplete()
    {
    }

    protected virtual Vector3 GetDirection()
    {
		Vector3 directionHit = Vector3.zero;

		directionHit = GameObject.FindObjectOfType<GameCamera>().gameObject.transform.forward;

		if(directionHit.y >= 0.1f){
			directionHit.y = 0.002f;
		}else if(directionHit.y >= 0.1f){
			directionHit.y = 0.002f;
		}else if(directionHit.y >= 0.2f){
			directionHit.y = 0.08f;
		}else if(directionHit.y >= 0.3f){
			directionHit.y = 0.12f;
		}else if(directionHit.y >= 0.4f){
			directionHit.y = 0.2f;
		}

        directionHit.y = directionHit.y += -30.15f;

        if(directionHit.y <= 0.002f){
            directionHit.y = 0.002f;
        }

		return directionHit;
    }

    protected void OnHitEnemy(Vector3 pos)
    {
    }

    protected virtual bool CanAttack(Gun gun)
    {
		return gun.CanAttack(fireRate);
	}

	private void PlaySound(float volume, float pitch)
	{
		Singleton<WelbeVel.Audio.AudioManager>.Instance.PlayOneShot(FireClip, volume, WelbeVel.Audio.SoundType.FX, pitch);
	}

	protected virtual void OnGunFired()
	{
	}

    protected virtual GameObject SpawnProjectile()
    {
        // Spawned 10 units above this object; Attack moves it to the barrel afterwards.
        GameObject p = Instantiate(shell, transform.position + Vector3.up * 10, Quaternion.identity) as GameObject;
        SetLayer(p);

		return p;
	}

    protected virtual void SetLayer(GameObject go)
    {
    }

    private void AirStrike(float p_dam)
    {
        Ray ray = Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.72f, 0));
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 10000000f))
            Debug.DrawLine(ray.origin, hit.point);

        Debug.Log(hit.collider.gameObject.name);

        string hitName = hit.collider.gameObject.name.ToLower();
        switch (hitName)
        {
            case "collider": Strike(hit.point, p_dam); break;
            case "sea": Strike(hit.point, p_dam); break;
            case "collider_hull": Strike(hit.point, p_dam); break;
        }

    }

    private void Strike(Vector3 pos, float p_dam, int p_strikes = 13)
    {
        Debug.Log("Airstrike position: " + pos);

        for (int i = 0; i < p_strikes; i++)
        {
            GameObject o = Instantiate(Resources.Load("Airstrike"), pos + 
                Vector3.up * Random.Range(120, 300) + Vector3.left * Random.Range(-15, 15) +
                Vector3.forward * Random.Range(-15, 15), Quaternion.identity) as GameObject;
            Airstrike strike = o.GetComponent<Airstrike>();
            strike.SetProjectileDamage(p_strikes);
        }
    }
}
