/*
 * Every time the object is enabled it shows the next texture in Screens, cycling in order.
 */
using UnityEngine.UI;
using UnityEngine;

public class LoadingScreenImage : MonoBehaviour
{

	public Texture[] Screens;
	private int lastIndex;

	RawImage image;

	void Awake()
	{
		image = GetComponent<RawImage>();
	}

	void OnEnable()
	{
		image.texture = Screens[lastIndex];
		lastIndex++;

		// With three screens, successive enables show 0, 1, 2, then 0 again.
		if (lastIndex == Screens.Length)
			lastIndex = 0;
	}


}
