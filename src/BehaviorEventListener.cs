/*
 * Relays ShipAttack calls to OnShipAttack subscribers as the target's Transform, and does nothing
 * when there are none.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;

public class BehaviorEventListener : MonoBehaviour {

	
	public EventManager.GenericDelegate<Transform> OnShipAttack;

	
	public void ShipAttack(GameObject target){
	  
		if(OnShipAttack!=null){
			OnShipAttack(target.transform);
			}
		}
}
