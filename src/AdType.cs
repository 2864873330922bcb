/// <summary>
/// Lists seven ad sources, with None as the second-to-last entry.
/// </summary>
public enum AdType { AdMob, UnityAds, InHouse, FaceBook, PageAd, None, Hezap}
