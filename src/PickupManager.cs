/*
 * On each OnDropPickup it rolls whether to drop anything and, if so, which PickupType. It then
 * instantiates that type's prefab from the Database at the given position.
 */
using UnityEngine;
using WelbeVel;

public class PickupManager : MonoBehaviour {

    private PickupType pickup;
    private int getPickup;

    void OnEnable () {
        EventManager.OnDropPickup += EventManager_OnDropPickup;
    }

	void OnDisable () {
        EventManager.OnDropPickup -= EventManager_OnDropPickup;
    }

    void EventManager_OnDropPickup(Vector3 position)
    {
        // The integer range gives 0 to 99, so the test at 23 succeeds for 24 of 100 values, a 24%
        // drop chance.
        int randomNumber = Random.Range(0, 100);


        if(randomNumber <= 23)
        {
            SelectPickup();
            Debug.Log("pickup is: " + pickup);

            // Casting to int and back yields the same PickupType.
            getPickup = (int)pickup;
            Database.Pickup pickupData = Singleton<Database>.Instance.GetPickup((PickupType)getPickup);
            GameObject pickupPrefab = Instantiate(pickupData.Prefab) as GameObject;
            pickupPrefab.transform.position = position;

            Pickup newPickup = pickupPrefab.GetComponent<Pickup>();
        }
    }

    void SelectPickup()
    {
        // Gives 1 to 22. Values 1-3 give Repair, 4-6 Airstrike, 7-9 Torpedo and 10-12 Gold, each
        // 3/22. Values 13-22 give Cash, 10/22.
        int pickupToSpawn = Random.Range(1, 23);

        if (pickupToSpawn <= 3)
        {
            pickup = PickupType.Repair;
        }
        else if (pickupToSpawn <= 6)
        {
            pickup = PickupType.Airstrike;
        }
        else if (pickupToSpawn <= 9)
        {
            pickup = PickupType.Torpedo;
        }
        else if (pickupToSpawn <= 12)
        {
            pickup = PickupType.Gold;
        }
        else if (pickupToSpawn <= 23)
        {
            pickup = PickupType.Cash;
        }

    }

}
