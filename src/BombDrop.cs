/*
 * Weapon load that drops bursts of bombs. Use starts FireAway only when the load is neither firing
 * nor reloading. FireAway spawns Amount copies of Bomb at this position, Frequency seconds apart,
 * and then starts Reload, which blocks Use for ReloadTime seconds.
 */
using UnityEngine;
using System.Collections;
using WelbeVel;

public class BombDrop : MonoBehaviour,IFireLoad {

	public GameObject Bomb;
	protected bool reloading;
	public bool IsReloading{
		get{
				return this.reloading;
			}
		}

	protected bool isFiring;
	public bool IsFiring{
		get{
				return this.isFiring;
			}
		}


	public int Amount = 5;
	public float Frequency = 0.5f;
	public float ReloadTime = 5f;
	

	protected virtual void Awake(){
		
		}

	public void Use(Transform target){
		if (!isFiring && !IsReloading) {
						StartCoroutine (FireAway (target));
				}
		}

	protected virtual IEnumerator FireAway(Transform target){

		isFiring = true;
		int i = Amount;
		// Drops Amount bombs spaced Frequency apart.
		while (i>0) {
						i--;
						GameObject g = (GameObject)Instantiate (Bomb, this.transform.position, Quaternion.identity);
						IDirectionMover m = g.GetComponent<IDirectionMover>();
						if (m != null) {
								// A bomb with an IDirectionMover gets this transform's forward
								// scaled to length 10, and other bombs are left as spawned.
								m.Direction = this.transform.forward * 10.0f;
						}

						yield return new WaitForSeconds (Frequency);
				}
		isFiring = false;
		StartCoroutine (Reload());
		}

	protected IEnumerator Reload(){
		this.reloading = true;
		yield return new WaitForSeconds (ReloadTime);
		this.reloading = false;
		}
}
