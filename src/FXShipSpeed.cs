/*
 * Plays the parent particle system while the player's ship is faster than Treshold, and stops it
 * once the ship slows down.
 */
using UnityEngine;

public class FXShipSpeed : MonoBehaviour
{
    public float Treshold = 20;
    Ship ship;
    ParticleSystem ps;

    void Awake()
    {
        ship = GetComponentInParent<Ship>();

        // The effect is switched off for enemy ships, and when no Ship exists up the hierarchy.
        if(ship is Enemy || ship == null)
        {
            gameObject.SetActive(false);
        }

        ps = GetComponentInParent<ParticleSystem>();
    }

    void Update()
    {
        if (ship != null && ps != null)
        {
            if (ship.CurrentSpeed > Treshold && !ps.isPlaying)
            {
                ps.Play();
            }
            else
                if (ship.CurrentSpeed < Treshold && ps.isPlaying)
            {
                ps.Stop();
            }
        }
    }
}
