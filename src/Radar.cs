/*
 * Tracked transforms get a blip image from SetEntitiy, and LateUpdate repositions every blip each
 * frame while dropping those whose target was destroyed. Place turns the world offset into radar
 * coordinates using the radius that Initialize measures from the blip parent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A round radar: one blip per tracked transform, placed by its offset from the player, turned
/// with the player's rotation and kept on the rim when out of range.
/// </summary>
public class Radar : MonoBehaviour
{
    [Serializable]
    public class Blip
    {
        public Transform target;
        public Image image;
    }

    public List<Blip> Blips = new List<Blip>();

    public Image AllyPrefab;
    public Image EnemyPrefab;
    public Image DestinationPrefab;

    [Tooltip("World distance shown at the rim.")]
    public float Range = 600f;

    [Tooltip("Parent of the blips; this object when empty.")]
    public RectTransform BlipParent;

    public Transform player;

    private float radius;

    /// <summary>
    /// Measures the radar and drops blips whose target is gone.
    /// </summary>
    public void Initialize()
    {
        RectTransform rect = GetParent();
        // Half the parent's smaller side, e.g. a 200x150 rect gives 75. It stays 0 without a
        // RectTransform, so Place measures again on its next call.
        radius = rect != null ? Mathf.Min(rect.sizeDelta.x, rect.sizeDelta.y) * 0.5f : 0f;

        // Walks backwards so RemoveAt does not skip the entry after a removed one.
        for (int i = Blips.Count - 1; i >= 0; i--)
        {
            if (Blips[i].target == null)
            {
                RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Adds a blip of that look for the transform (once per transform).
    /// </summary>
    public void SetEntitiy(Transform target, Image prefab)
    {
        // A transform already tracked is ignored, so one target never gets two blips.
        if (target == null || prefab == null || Blips.Exists(x => x.target == target))
        {
            return;
        }

        Transform parent = GetParent() != null ? (Transform)GetParent() : transform;
        Image image = Instantiate(prefab, parent);
        image.gameObject.SetActive(true);

        Blip blip = new Blip();
        blip.target = target;
        blip.image = image;
        Blips.Add(blip);

        Place(blip);
    }

    public void RemoveEntity(Transform target)
    {
        for (int i = Blips.Count - 1; i >= 0; i--)
        {
            if (Blips[i].target == target)
            {
                RemoveAt(i);
            }
        }
    }

    protected virtual float GetPlayerRotation()
    {
        return player != null ? player.eulerAngles.y : 0f;
    }

    protected virtual void LateUpdate()
    {
        for (int i = Blips.Count - 1; i >= 0; i--)
        {
            if (Blips[i].target == null)
            {
                RemoveAt(i);
                continue;
            }
            Place(Blips[i]);
        }
    }

    private void Place(Blip blip)
    {
        if (player == null || blip.image == null)
        {
            return;
        }
        if (radius <= 0f)
        {
            Initialize();
        }

        Vector3 offset = blip.target.position - player.position;
        // Undoing the player's yaw makes the player's facing point straight up on the radar.
        offset = Quaternion.Euler(0f, -GetPlayerRotation(), 0f) * offset;
        // World z becomes screen y, and Range maps to the radius. With Range 600 and radius 75, a
        // target 300 ahead lands at y 37.5. Max keeps a zero Range from dividing by zero.
        Vector2 position = new Vector2(offset.x, offset.z) / Mathf.Max(Range, 0.01f) * radius;
        // A target 1200 ahead would land at 150, so it is pulled back to 75 on the rim.
        if (position.magnitude > radius)
        {
            position = position.normalized * radius;
        }

        RectTransform rect = blip.image.GetComponent<RectTransform>();
        if (rect != null)
        {
            rect.anchoredPosition = position;
        }
    }

    private void RemoveAt(int index)
    {
        // The image may already be destroyed, and the entry is removed either way.
        if (Blips[index].image != null)
        {
            Destroy(Blips[index].image.gameObject);
        }
        Blips.RemoveAt(index);
    }

    private RectTransform GetParent()
    {
        return BlipParent != null ? BlipParent : GetComponent<RectTransform>();
    }
}
