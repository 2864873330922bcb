/*
 * Empty property attribute marking fields like TutorialEvent.TutorialID; it carries no data.
 */
using UnityEngine;

namespace WelbeVel.Tutorial
{
	public class TutorialNameAttribute : PropertyAttribute
	{
	}
}
