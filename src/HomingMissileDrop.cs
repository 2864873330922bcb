/*
 * Bomb drop that fires one homing missile per use. Awake takes the shell prefab and airstrike
 * damage from shared services. FireAway attacks at once, then reloads as the base does; the
 * spawned projectile must carry a HomingAirstrike.
 */
using UnityEngine;
using System.Collections;
using WelbeVel;

public class HomingMissileDrop : BombDrop {

	float damage;
	

	protected override void Awake(){
		this.Bomb = WelbeVel.Singleton<Database>.Instance.GetProjectile(ProjectileType.HomingMissile).Shell;
		damage = EventManager.RequestSpecialDamage (SpecialType.Airstrike);
		}

	protected override IEnumerator FireAway(Transform target){
		this.isFiring = true;
		this.Attack (target);
		this.isFiring = false;
		StartCoroutine (Reload());
		yield return null;
		}

	public virtual void Attack(Transform target){
		GameObject p = EventManager.RequestSpawnProjectile (this.Bomb);
		p.transform.position = this.transform.position;
		HomingAirstrike b = p.GetComponent<HomingAirstrike> ();
		b.SetProjectile (target, target.position, damage, true, null);
		}

}
