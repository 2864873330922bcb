/*
 * Shows the average remaining health of registered units as an image fill, and keeps the slider
 * hidden until the first unit with a Health component registers through
 * EventManager.OnRegisterAlly.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ConvoyUI : MonoBehaviour
{
    public GameObject ConvoySliderObj;
    public Image ConvoySlider;

    protected List<Health> _enemysHealth = new List<Health>();

    protected void OnEnable()
    {
        EventManager.OnRegisterAlly += RegisterEnemy;

        if (ConvoySliderObj != null)
        {
            ConvoySliderObj.SetActive(false);
        }
    }

    protected void OnDisable()
    {
        EventManager.OnRegisterAlly -= RegisterEnemy;
    }

    /// <summary>
    /// Only transforms with a Health component are tracked; each one gets OnEnemyHit subscribed, so
    /// any hit recomputes the fill.
    /// </summary>
    protected void RegisterEnemy(Transform trans)
    {
        Health enemy = trans.GetComponent<Health>();
        if (enemy != null)
        {
            _enemysHealth.Add(enemy);
            enemy.OnHit += OnEnemyHit;

            if (ConvoySliderObj != null)
            {
                ConvoySliderObj.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Sums each live unit's current-to-start health ratio and divides by how many were counted, so
    /// destroyed units drop out of the average instead of counting as zero.
    /// </summary>
    protected void OnEnemyHit()
    {
        float health = 0;
        int count = 0;

        for (int i = 0; i < _enemysHealth.Count; ++i)
        {
            Health enemy = _enemysHealth[i];
            if (enemy != null)
            {
                ++count;
                health += enemy.CurrentHealth/enemy.StartHealth;
            }
        }

        ConvoySlider.fillAmount = health/count;
    }
}
