/*
 * A breakable prop. On death it hides its intact model, shows its broken one, plays its particle
 * effects and reports the kill through EventManager like an enemy. ResetHealth restores the intact
 * model and collects the effects that Death later plays.
 */
using UnityEngine;

public class DestructiblePropHealth : Health
{
    public GameObject PropAlive;

    public GameObject PropDestroyed;

    private ParticleSystem[] destroyFX;

    protected override void Death()
    {
        base.Death();

        if (PropAlive != null)
        {
            PropAlive.SetActive(false);
        }
        if (PropDestroyed != null)
        {
            PropDestroyed.SetActive(true);
        }

        // destroyFX is filled only in ResetHealth, so that must have run first.
        for (int i = 0; i < destroyFX.Length; i++)
        {
            destroyFX[i].Play();
        }
        EventManager.EnemyKilled(this.transform);
    }

    protected override void Start()
    {
        base.Start();
    }

    public override void ResetHealth()
    {
        base.ResetHealth();

        if (PropAlive != null)
        {
            PropAlive.SetActive(true);
        }
        if (PropDestroyed != null)
        {
            PropDestroyed.SetActive(false);
        }

        // Collected right after PropDestroyed is hidden. GetComponentsInChildren without arguments
        // skips inactive objects, so effects under the broken model are not included.
        destroyFX = GetComponentsInChildren<ParticleSystem>();
    }
}
