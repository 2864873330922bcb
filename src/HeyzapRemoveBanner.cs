using UnityEngine;
using DG.Tweening;

/// <summary>
/// Heyzap remove banner.
/// </summary>
public class HeyzapRemoveBanner : MonoBehaviour
{
	/// <summary>
	/// OnEnable do a repeated call 
	/// </summary>
	protected void OnEnable()
	{
        // RemoveBanner runs now and again at 1, 2, 5 and 10 seconds after enabling.
        DOVirtual.DelayedCall(1f, RemoveBanner);
        DOVirtual.DelayedCall(2f, RemoveBanner);
        DOVirtual.DelayedCall(5f, RemoveBanner);
        DOVirtual.DelayedCall(10f, RemoveBanner);

        RemoveBanner();
	}

    /// <summary>
    /// Hides the banner of the ad layer.
    /// </summary>
    protected void RemoveBanner()
    {
        AAdsHandler.Instance.HideBannerAd();
	}
}
