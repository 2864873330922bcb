/*
 * Fills one ship info panel with level, level bar, cargo count and faction icon, and shows markers
 * for cargo or a faction needed by a quest. Owners call SetCounterRotation after rotating the
 * panel so the RotationGroups keep their authored angles, and FadeIn restarts the alpha ramp that
 * Update runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace MissionMap
{
	public class MissionMapShipInfoUI : MonoBehaviour
	{
		public Text LevelText;
		public Image CrewBar;
		public Text CargoText;
		public Image CargoQuestRequirement;
		public Image FactionImage;
		public Image FactionQuestRequirement;

		[Space(10f)]
		[SerializeField]
		private RectTransform[] RotationGroups;
		/// <summary>
		/// Each group's authored z angle, captured in Awake before any counter rotation is applied.
		/// </summary>
		private float[] baseRotation;

		[SerializeField]
		[Space(10f)]
		private FactionSprite[] factionSprites;

		public Gradient CrewGradient;

		private CanvasGroup canvasGroup;

		private bool fading = false;

		private const float FADE_SPEED = 2.5f;

		private void Awake()
		{
			canvasGroup = this.GetComponent<CanvasGroup>();

			baseRotation = new float[RotationGroups.Length];

			for (int i = 0; i < RotationGroups.Length; ++i)
			{
				baseRotation[i] = RotationGroups[i].localEulerAngles.z;
			}
		}

		private void Update()
		{
			if (!fading)
			{
				return;
			}

			// Unscaled time keeps the fade running while the game is paused or slowed; starting
			// from 0 it reaches full alpha in 0.4 seconds.
			float lerpWithoutClamp = Mathf.MoveTowards(canvasGroup.alpha, 1.0f, FADE_SPEED * Time.unscaledDeltaTime);
			fading = ((canvasGroup.alpha = lerpWithoutClamp) != 1.0f);
		}

		public void SetCounterRotation(float counterRotation)
		{
			for (int i = 0; i < RotationGroups.Length; ++i)
			{
				RotationGroups[i].localEulerAngles = new Vector3(0, 0, counterRotation + baseRotation[i]);
			}
		}

		public void SetLevel(int level)
		{
			// Levels are zero-based, so level 0 is shown as 1.
			LevelText.text = (level + 1).ToString();
		}

		public void SetCrew(int crew, int playerCrew)
		{
			var scale = (float)crew / (float)playerCrew;

			// Equal crews fill half the bar, and twice the player's crew or more fills it
			// completely.
			CrewBar.fillAmount = Mathf.Clamp01(scale / 2.0f);
			CrewBar.color = CrewGradient.Evaluate(Mathf.Clamp01(scale / 2.0f));
		}

		/// <summary>
		/// Writes the same CrewBar as SetCrew, so whichever method is called last sets the bar.
		/// </summary>
		public void SetLevelBar(float fillAmount)
		{
			CrewBar.fillAmount = fillAmount * 0.9f + 0.1f; //MIN VALUE because bits don't show
			CrewBar.color = CrewGradient.Evaluate(fillAmount);
		}

		public void SetCargo(int cargo, bool questRequirement = false)
		{
			CargoQuestRequirement.enabled = questRequirement;
			CargoText.text = cargo.ToString();
		}

		public void SetFaction(FactionType factionType, bool questRequirement = false)
		{
			FactionQuestRequirement.enabled = questRequirement;
			FactionImage.sprite = Database.Instance.GetFaction(factionType).Icon;
		}

		public void FadeIn()
		{
			canvasGroup.alpha = 0.0f;
			fading = true;
		}

		[Serializable]
		private class FactionSprite
		{
			public FactionType Faction;
			public Sprite Sprite;
		}
	}
}
