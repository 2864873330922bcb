using UnityEngine;
namespace WelbeVel.Tutorial
{
    /// <summary>
    /// Triggers the next tutorial step when the player triggers this trigger.
    /// </summary>
    public class TutorialTrigger : MonoBehaviour
    {
        /// <summary>
        /// Makes the trigger fire only once per object lifetime.
        /// </summary>
        bool triggered;
        private void Awake()
        {
            triggered = false;
        }

		/// <summary>
		/// Call the static NextChapter function of TutorialManager to go to the next step.
		/// </summary>
		public virtual void OnTriggerEnter() 
		{
			if (!triggered) 
			{
				triggered = true;
				// Static call, so no TutorialManager reference is needed on this object.
				TutorialManager.NextChapter();
			}
		}
	}
}
