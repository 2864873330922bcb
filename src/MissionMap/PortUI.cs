using UnityEngine;
using WelbeVel.UI;

namespace MissionMap
{
	/// <summary>
	/// The "return to port" panel of the sea map; MissionMapUI listens to its button.
	/// </summary>
	public class PortUI : MonoBehaviour
	{
		public UIButton ButtonEnterPort;
	}
}
