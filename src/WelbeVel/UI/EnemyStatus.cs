/*
 * Shows health, sails, crew, level and name for the ship or ground target chosen through
 * EventManager.OnTargetChanged, using the bars and handlers of the Status base class. Each target
 * change unhooks the previous target's health events and hooks the new one's. It then pushes the
 * current values at once, so the panel never shows the previous target's numbers.
 */
using UnityEngine;
using UnityEngine.UI;

namespace WelbeVel.UI
{
    public class EnemyStatus : Status
    {
        [Header("Enemy Specific")]
        public GameObject Container;
        public Image SailsBar;
        public Text TargetName;

        private EnemyHealth curTarget;

        protected override void OnEnable()
        {
            base.OnEnable();

            if (curTarget == null)
            {
                this.Container.SetActive(false);
            }

            EventManager.OnTargetChanged += EventManager_OnTargetChanged;
        }
        protected override void OnDisable()
        {
            base.OnDisable();
            // Only the target-change subscription is dropped here; handlers on the current target
            // stay hooked while the component is disabled.
            EventManager.OnTargetChanged -= EventManager_OnTargetChanged;
        }

        private void EventManager_OnTargetChanged(Transform item)
        {
            if (item == null)
            {
                ResetTarget();
                return;
            }
            else if (curTarget != null)
            {
                ResetTarget();
            }

            this.curTarget = item.GetComponent<EnemyHealth>();

            // An item without EnemyHealth leaves curTarget null, and the panel is not activated.
            if (curTarget != null)
            {
                this.Container.SetActive(true);

                this.curTarget.OnHealthChangedEvent += OnHealthChanged;
                this.curTarget.OnSailsIntegrityChangedEvent += OnSailsIntegrityChanged;
                this.curTarget.OnCrewChangedEvent += OnCrewChanged;

                OnHealthChanged();
                OnSailsIntegrityChanged();
                OnCrewChanged();

                var enemyShip = item.GetComponent<Enemy>();

                // Levels are shown one-based, so Level 0 displays as 1. Enemy is checked before
                // GroundEnemy; if the item has neither, level and name keep their previous text.
                if (enemyShip != null)
                {
                    Level.text = (1 + enemyShip.Level).ToString();
                    
                    TargetName.text = enemyShip.Name;
                }
                else
                {
                    var groundEnemy = item.GetComponent<GroundEnemy>();
                    if (groundEnemy != null)
                    {
                        Level.text = (1 + groundEnemy.Level).ToString();
                        TargetName.text = groundEnemy.Name;
                    }
                }
            }
        }

        private void ResetTarget()
        {
            if (curTarget != null)
            {
                curTarget.OnHealthChangedEvent -= OnHealthChanged;
                curTarget.OnSailsIntegrityChangedEvent -= OnSailsIntegrityChanged;
                curTarget.OnCrewChangedEvent -= OnCrewChanged;

                ResetDangerTween();
            }

            this.curTarget = null;

            Container.SetActive(false);
        }

        private void OnHealthChanged()
        {
            HealthChanged(curTarget.CurrentHealth / curTarget.StartHealth);
        }

        private void OnSailsIntegrityChanged()
        {
            // SailsBar is optional; without it, sail changes are ignored.
            if (SailsBar != null)
            {
                SailsBar.fillAmount = curTarget.CurrentSailIntegrity / curTarget.StartSailIntegrity;
            }
        }

        private void OnCrewChanged()
        {
            CrewChanged(curTarget.CurrentCrew / curTarget.StartCrew, curTarget.StartCrew);
        }
    }
}
