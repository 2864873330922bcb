using System;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel;

/// <summary>
/// One ship shown in the shipyard (on BoatPrefab). It spawns the hull like any ship, holds the
/// ship's save record, and shows upgrade levels on the model: a child named "&lt;Slot&gt;_&lt;n&gt;"
/// (e.g. "Damage_2") is shown while that slot's level is at least n. A previewed level is drawn
/// with PreviewMaterial until ResetAllMaterials.
/// </summary>
public class GaragePlayer : CharacterShip
{
    [Header("Shipyard")]
    public Material PreviewMaterial;

    private readonly Dictionary<Renderer, Material[]> previewedRenderers = new Dictionary<Renderer, Material[]>();

    /// <summary>
    /// Set for ships the shipyard carousel passes over (locked and not yet qualified).
    /// </summary>
    public bool ShouldSkipInMenu { get; set; }

    /// <summary>
    /// The ship's shop data.
    /// </summary>
    public PlayerShipData PlayerShipData
    {
        get { return Data as PlayerShipData; }
    }

    /// <summary>
    /// A treasure-gated ship is won from a treasure chest (which unlocks it), so it qualifies only
    /// once unlocked; every other ship qualifies.
    /// </summary>
    public bool TreasureRequirementMet()
    {
        PlayerShipData data = PlayerShipData;
        if (data == null || data.UnlockType != WelbeVel.Garage.UnlockType.TreasureRequired)
        {
            return true;
        }
        return ShipSaveStats != null && ShipSaveStats.Unlocked;
    }

    /// <summary>
    /// Reads the ship's save record again.
    /// </summary>
    public void Load()
    {
        PlayerShipData data = PlayerShipData;
        if (data != null)
        {
            ShipSaveStats = data.GetShipStats();
        }
    }

    /// <summary>
    /// Tells the listeners (stats bars, buttons, the flag) that the ship's stats changed.
    /// </summary>
    public void ShipStatsChanged()
    {
        // Setting the record raises OnShipStatsChanged.
        ShipSaveStats = ShipSaveStats;
    }

    /// <summary>
    /// Spawns the hull like any ship. Without a hull model (no prefab) the ship still takes its
    /// id, data and save record, so the shipyard can list, sell and upgrade it.
    /// </summary>
    public new void SpawnShip(string id)
    {
        base.SpawnShip(id);

        ShipID = id;
        if (Data == null)
        {
            Data = Singleton<Database>.Instance.GetShipData(id);
        }
        if (ShipSaveStats == null)
        {
            TakeSaveRecord(PlayerShipData);
        }
    }

    /// <summary>
    /// A shipyard ship shows its own save record, read before the hull is set up.
    /// </summary>
    protected override void InitializeShip(ShipObject obj)
    {
        TakeSaveRecord(Singleton<Database>.Instance.GetShipData(ShipID));
        base.InitializeShip(obj);
    }

    /// <summary>
    /// The ship in use shares the account's record (so unsaved changes such as the crew aboard
    /// carry over); any other ship reads its own.
    /// </summary>
    private void TakeSaveRecord(PlayerShipData data)
    {
        Account account = Singleton<Account>.Instance;
        if (account.CurrentShipId.Property == ShipID)
        {
            ShipSaveStats = account.CurrentShipSaveData;
        }
        else if (data != null)
        {
            ShipSaveStats = data.GetShipStats();
        }
    }

    /// <summary>
    /// Shows the slot's upgrade parts up to level. With preview the parts of that level are drawn
    /// with PreviewMaterial.
    /// </summary>
    public void CreateNewSet(UpgradeSlotType slot, int level, bool preview)
    {
        string prefix = slot.ToString() + "_";
        Transform[] children = GetComponentsInChildren<Transform>(true);
        for (int i = 0; i < children.Length; i++)
        {
            string name = children[i].name;
            int partLevel;
            if (!name.StartsWith(prefix) || !int.TryParse(name.Substring(prefix.Length), out partLevel))
            {
                continue;
            }

            children[i].gameObject.SetActive(partLevel <= level);
            if (preview && partLevel == level && PreviewMaterial != null)
            {
                Renderer[] renderers = children[i].GetComponentsInChildren<Renderer>(true);
                for (int r = 0; r < renderers.Length; r++)
                {
                    if (!previewedRenderers.ContainsKey(renderers[r]))
                    {
                        previewedRenderers.Add(renderers[r], renderers[r].sharedMaterials);
                    }
                    renderers[r].sharedMaterial = PreviewMaterial;
                }
            }
        }
    }

    /// <summary>
    /// Drops any preview: previewed parts get their own materials back and every slot shows its
    /// saved level.
    /// </summary>
    public void ResetAllMaterials()
    {
        foreach (KeyValuePair<Renderer, Material[]> pair in previewedRenderers)
        {
            if (pair.Key != null)
            {
                pair.Key.sharedMaterials = pair.Value;
            }
        }
        previewedRenderers.Clear();

        if (ShipSaveStats == null)
        {
            return;
        }
        foreach (UpgradeSlotType slot in Enum.GetValues(typeof(UpgradeSlotType)))
        {
            UpgradeSlotInfo info = ShipSaveStats.GetUpgrade(slot);
            if (info != null)
            {
                CreateNewSet(slot, info.Level, false);
            }
        }
    }
}
