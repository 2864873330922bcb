/*
 * Setting killMe reports this enemy killed once, clears the flag and then deactivates the object.
 */
using UnityEngine;

public class TestEnemy : MonoBehaviour
{
    public bool killMe;

    private void Update()
    {
        if (killMe)
        {
            EventManager.EnemyKilled(this.transform);
            killMe = false;
            gameObject.SetActive(false);
        }
    }
}
