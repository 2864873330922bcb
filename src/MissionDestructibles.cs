/*
 * Tracks a set of destructible objects and counts how many are killed. The set is either passed in
 * through SetDestructibles(list) or, with InitializeSelf, built in Awake from direct children that
 * carry Health. Those children are detached from this object, any CharacterShip among them is
 * paused, and the set is handed to a StoryMission found in the scene. DestructibleKilled listens
 * to both enemy and ally kill events and raises DestroyedItems when the killed transform is in the
 * set.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

public class MissionDestructibles : MonoBehaviour
{
    public string Description;
    public string LocalisedID;
    [NonSerialized]
    public string LocalisedDescription;

    private GameObject easyParent;
    private GameObject normalParent;
    private GameObject hardParent;

    [Header("Turn this on when this is not used as an objective")]
    public bool InitializeSelf;

    private Transform[] _destructibleItems;

    public bool IncludeLowerDifficulties = true;

    private List<Transform> _destructibleItemsOutside = new List<Transform>();

    private uint _destroyedItems;

    public Transform[] DestructibleItems
    {
        get { return _destructibleItems; }
    }

    public uint DestroyedItems
    {
        get { return _destroyedItems; }
    }

    protected virtual void OnEnable()
    {
        EventManager.OnEnemyKilled += DestructibleKilled;
        EventManager.OnAllyKilled += DestructibleKilled;
    }

    protected virtual void OnDisable()
    {
        EventManager.OnEnemyKilled -= DestructibleKilled;
        EventManager.OnAllyKilled -= DestructibleKilled;
    }

    private void Start()
    {
        // Without an ID, LocalisedDescription stays null.
        if (!String.IsNullOrEmpty(LocalisedID))
        {
            LocalisedDescription = ScriptLocalization.Get(LocalisedID);
        }
    }

    void DestructibleKilled(Transform item)
    {
        // Array.Find returns the matching transform or null. The set must have been assigned by a
        // SetDestructibles overload before kill events arrive.
        if (Array.Find(_destructibleItems, x => (x == item)) != null)
        {
            _destroyedItems++;
        }
    }

    void Awake()
    {
        _destroyedItems = 0;

        if (InitializeSelf)
        {
            SetDestructibles();
            StoryMission missionDefinition = GameObject.FindObjectOfType<StoryMission>();

            if (missionDefinition != null)
            {
                missionDefinition.SetEnemyValues(_destructibleItems);
            }
        }
    }

    /// <summary>
    /// Replaces the set with the list turned into an array; unlike the other overload, it neither
    /// detaches nor pauses anything.
    /// </summary>
    public void SetDestructibles(List<Transform> targets)
    {
        _destructibleItems = targets.ToArray();
    }

    public void SetDestructibles()
    {
        List<Transform> destructibles = new List<Transform>();
        destructibles.AddRange(SetChildrenAsDestructibles(transform));

        // Any transforms in _destructibleItemsOutside are appended after the children.
        if (_destructibleItemsOutside.Count > 0)
        {
            for (int i = 0; i < _destructibleItemsOutside.Count; i++)
            {
                destructibles.Add(_destructibleItemsOutside[i]);
            }
        }

        _destructibleItems = destructibles.ToArray();

        for (int i = 0, c = _destructibleItems.Length; i < c; i++)
        {
            // Ships in the set are paused.
            CharacterShip characterShip = _destructibleItems[i].GetComponent<CharacterShip>();
            if (characterShip != null)
            {
                characterShip.Pause = true;
            }
        }
    }

    List<Transform> SetChildrenAsDestructibles(Transform parent)
    {
        List<Transform> targets = new List<Transform>();

        // Iterates from the last child because SetParent(null) removes the child from parent and
        // shifts the later indexes, so the returned list is in reverse child order. Only direct
        // children are checked.
        for (int i = parent.childCount - 1; i > -1; i--)
        {
            Transform child = parent.GetChild(i);

            if (child.GetComponent<Health>() != null)
            {
                targets.Add(child);
                child.SetParent(null);
            }
        }

        return targets;
    }
}
