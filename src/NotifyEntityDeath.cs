using UnityEngine;
using BehaviorDesigner.Runtime;

/// <summary>
///This component can be attached anywhere and send defined event
///to all behaviortrees attached to behaviour manger on death
///</summary>

public class NotifyEntityDeath : MonoBehaviour {

	public string Event = "OnPlayerDeath";

	/// <summary>
	/// Subscribed in OnEnable and removed in OnDisable, so a disabled or destroyed component gets
	/// no death calls and Health keeps no handler pointing at it.
	/// </summary>
	void OnEnable(){
		Health h=GetComponent<Health>();
		if(h!=null){
			h.OnDeath+=Notify;
			}
		}

	void OnDisable(){
		Health h=GetComponent<Health>();
		if(h!=null){
			h.OnDeath-=Notify;
			}
		}

	void Notify() {
	// With no BehaviorManager or tree list, the death passes without any event being sent.
	if (BehaviorManager.instance == null ||
			BehaviorManager.instance.BehaviorTrees == null) {
		return;
		}
	for (int i = 0; i < BehaviorManager.instance.BehaviorTrees.Count; ++i) {
		// Sends to every tree the manager runs, not only trees on this object.
		BehaviorManager.instance.BehaviorTrees[i].behavior.SendEvent(Event);
	}
				
  }

}
