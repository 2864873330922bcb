/// <summary>
/// Spawns the sink effect once the ships health reaches 0;
/// Main usage with ShipDeath Script
/// This script must be a child of the ship prefab
/// </summary>
using System.Collections;
using UnityEngine;

public class ShipSinkEffect : MonoBehaviour
{
    public Transform sinkEffectTransform;
    public float effectDuration = 20f;

    private ParticleSystem[] sinkEffect;

    /// <summary>
    /// Unsubscribes from the same root Health that Start subscribed to.
    /// </summary>
    void OnDestroy()
    {
        var health = transform.root.GetComponent<Health>();
        if (health != null)
            health.OnDeath -= PlayDeathFX_onDeath;
    }

    /// <summary>
    /// Stops any cached particle systems when this component is disabled.
    /// </summary>
    void OnDisable()
    {
        StopCoroutine(SinkDuration());
        if (sinkEffect != null)
        {
            for (int i = 0; i < sinkEffect.Length; i++)
            {
                if (sinkEffect[i] != null)
                    sinkEffect[i].Stop();
            }
        }
    }

    void PlayDeathFX_onDeath()
    {
        sinkEffectTransform.gameObject.SetActive(true);
        PlaySinkEffect();
    }


    /// <summary>
    /// Without a Health on the root the effect is hidden and never subscribed. Otherwise it listens
    /// for OnDeath, caches every particle system under the effect and moves the effect under the
    /// ParticlePool object, so it is no longer a child of the ship.
    /// </summary>
    void Start()
    {
        var health = transform.root.GetComponent<Health>();
        if (health == null)
        {
            sinkEffectTransform.gameObject.SetActive(false);
            return;
        }
        health.OnDeath += PlayDeathFX_onDeath;

        sinkEffect = sinkEffectTransform.GetComponentsInChildren<ParticleSystem>();

        sinkEffectTransform.SetParent(GameObject.FindGameObjectWithTag("ParticlePool").transform);
        sinkEffectTransform.gameObject.SetActive(false);
    }

    public void PlaySinkEffect()
    {
        // Places the effect at the ship's current pose before playing, since it no longer follows
        // the ship as a child.
        sinkEffectTransform.position = transform.position;
        sinkEffectTransform.rotation = transform.rotation;

        for (int i = 0; i < sinkEffect.Length; i++)
        {
            sinkEffect[i].Play();
        }
        StartCoroutine(SinkDuration());
    }

    IEnumerator SinkDuration()
    {
        // The systems are stopped after effectDuration seconds, 20 by default.
        yield return new WaitForSeconds(effectDuration);
        for (int i = 0; i < sinkEffect.Length; i++)
        {
            sinkEffect[i].Stop();
        }
    }
}
