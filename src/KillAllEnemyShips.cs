/*
 * Applies one billion damage to every active EnemyHealth in the scene when the button method runs.
 */
using UnityEngine;

public class KillAllEnemyShips : MonoBehaviour 
{
	public KillAllEnemyShips ()
	{
	
	}

    public void KillThoseMotherFuckers()
    {
        EnemyHealth[] enemyhealths = FindObjectsOfType<EnemyHealth>();

        foreach (EnemyHealth enemyHealth in enemyhealths)
        {
            enemyHealth.Damage(1000000000);
        }
    }
}
