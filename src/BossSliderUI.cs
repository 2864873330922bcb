/*
 * Tracks the latest registered enemy flagged as boss and, each frame, shows its name and remaining
 * health as a clamped fill ratio.
 */
using UnityEngine;
using UnityEngine.UI;

public class BossSliderUI : MonoBehaviour
{
    public Text BossName;
    public GameObject HideObject;
    public Image BossSlider;

	void Awake ()
    {
        EventManager.OnRegisterEnemy += OnRegisterEnemy;
	}

    void OnDestroy()
    {
        EventManager.OnRegisterEnemy -= OnRegisterEnemy;
    }

    protected Health _BossEnemyHealth;
    protected Enemy _BossEnemy;
    void OnRegisterEnemy(Transform trans)
    {
        Enemy enemy = trans.GetComponent<Enemy>();
        // Non-boss registrations are ignored, and a later boss replaces the earlier one.
        if (enemy != null && enemy.IsBoss)
        {
            _BossEnemyHealth = trans.GetComponent<Health>();
            _BossEnemy = enemy;
        }
    }

    void Update()
    {
        if (BossSlider != null)
        {
            // Shown once a boss is registered, and hidden again when its fill reaches zero.
            HideObject.gameObject.SetActive(_BossEnemyHealth != null);
            if (_BossEnemyHealth != null)
            {
                // Clamping to 0..1 means health below zero also gives a zero fill.
                BossSlider.fillAmount = Mathf.Clamp01(_BossEnemyHealth.CurrentHealth / _BossEnemyHealth.StartHealth);
                BossName.text = "Enemy Boss: "+_BossEnemy.Data.UIFriendlyName;
                HideObject.SetActive(BossSlider.fillAmount > 0);
            }
        }
    }
}
