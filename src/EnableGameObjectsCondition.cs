/*
 * Runs a scripted objective step. Begin subscribes OnCleared to MissionEvents, switches every
 * non-null listed object on, optionally sends each a message, then reports a change. The first
 * clear while active unsubscribes and raises GlobalConditionSuccess, then ConditionSuccess; Stop
 * also unsubscribes.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

/// <summary>
/// Switches on the listed objects (a scripted sequence) and succeeds when that sequence clears the
/// condition through MissionEvents.ClearEnableGameObjectsCondition. The objects may be sent a
/// message on start; the objective line shows the localised description key.
/// </summary>
[Serializable]
public class EnableGameObjectsCondition : ObjectiveCondition
{
    private readonly GameObject[] gameObjects;
    private readonly string descriptionKey;
    private readonly string sendMessage;

    public EnableGameObjectsCondition(GameObject[] _gameObjects, string _descriptionKey, string _sendMessage)
    {
        gameObjects = _gameObjects ?? new GameObject[0];
        descriptionKey = _descriptionKey;
        sendMessage = _sendMessage;
    }

    public override void Begin()
    {
        // Subscribed before the objects switch on, so a clear raised while they start up is not
        // missed.
        MissionEvents.OnClearEnableGameObjectsCondition += OnCleared;
        base.Begin();

        for (int i = 0; i < gameObjects.Length; i++)
        {
            if (gameObjects[i] == null)
            {
                continue;
            }
            gameObjects[i].SetActive(true);
            if (!string.IsNullOrEmpty(sendMessage))
            {
                // DontRequireReceiver lets objects without a matching method take the message
                // without an error.
                gameObjects[i].SendMessage(sendMessage, SendMessageOptions.DontRequireReceiver);
            }
        }
        ConditionChanged();
    }

    public override void Stop()
    {
        MissionEvents.OnClearEnableGameObjectsCondition -= OnCleared;
        base.Stop();
    }

    public override List<string> GetPrefixes()
    {
        // An empty key yields one empty prefix line.
        string text = string.IsNullOrEmpty(descriptionKey) ? string.Empty : ScriptLocalization.Get(descriptionKey);
        return new List<string>() { text };
    }

    private void OnCleared()
    {
        if (!_active)
        {
            return;
        }
        // Unsubscribed first, so a second clear cannot raise success again.
        MissionEvents.OnClearEnableGameObjectsCondition -= OnCleared;

        if (GlobalConditionSuccess != null)
        {
            GlobalConditionSuccess();
        }
        if (ConditionSuccess != null)
        {
            ConditionSuccess();
        }
    }
}
