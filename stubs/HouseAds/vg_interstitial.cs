// Stand-in for vg_interstitial (house-ad / cross-promotion plugin): sets the device's unique identifier and shows a house ad only when a test says so.
using System;
using UnityEngine;

/// <summary>
/// The plugin's scene object. When it starts it sets UniqueIdentifier (this device's id, made
/// once and kept in PlayerPrefs, so a restart keeps it and a fresh install gets a new one) and
/// raises OnUniqueIdentifierSet. ShowInterstitial shows a house ad only if AdReadyForTest is
/// set; then OnClose comes when the test calls CloseForTest. With no ad to show, OnClose comes
/// at once. Statics are cleared by EngineHost.OnReset.
/// </summary>
public class vg_interstitial : MonoBehaviour
{
    private const string IdentifierKey = "vg_interstitial.UniqueIdentifier";

    public static vg_interstitial instance;

    /// <summary>The store bundle id of this game, used for store links.</summary>
    public static string GBundleId;

    public static string UniqueIdentifier;

    public static event Action OnUniqueIdentifierSet;

    /// <summary>Test-facing: the next ShowInterstitial has a house ad to show.</summary>
    public static bool AdReadyForTest;

    /// <summary>The bundle id, as the scene object's Inspector sets it.</summary>
    [SerializeField]
    private string bundleId;

    public event Action OnClose;

    /// <summary>Whether a house ad is on screen.</summary>
    public bool IsShowing { get; private set; }

    static vg_interstitial()
    {
        EngineHost.OnReset += () =>
        {
            instance = null;
            GBundleId = null;
            UniqueIdentifier = null;
            OnUniqueIdentifierSet = null;
            AdReadyForTest = false;
        };
    }

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        if (!string.IsNullOrEmpty(bundleId))
            GBundleId = bundleId;
    }

    private void Start()
    {
        if (instance != this || !string.IsNullOrEmpty(UniqueIdentifier))
            return;

        string id = PlayerPrefs.GetString(IdentifierKey, string.Empty);
        if (string.IsNullOrEmpty(id))
        {
            id = Guid.NewGuid().ToString("N");
            PlayerPrefs.SetString(IdentifierKey, id);
        }
        UniqueIdentifier = id;
        if (OnUniqueIdentifierSet != null)
            OnUniqueIdentifierSet();
    }

    private void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    public void ShowInterstitial()
    {
        if (IsShowing)
            return;
        if (AdReadyForTest)
        {
            AdReadyForTest = false;
            IsShowing = true;
            return;
        }
        Closed();
    }

    /// <summary>Test-facing: the player closes the house ad on screen.</summary>
    public void CloseForTest()
    {
        if (!IsShowing)
            return;
        IsShowing = false;
        Closed();
    }

    private void Closed()
    {
        if (OnClose != null)
            OnClose();
    }
}
