using System;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel;

public class EscapeHandler : Singleton<EscapeHandler>
{
    public static class State { public const int Tutorial = 1; }
    /// <summary>
    /// Maps a priority to its callback; each priority is held by at most one caller at a time.
    /// </summary>
    private Dictionary<int, Action> stack;
    /// <summary>
    /// Holds the smallest registered priority, or -1 when nothing is registered, so negative
    /// priorities cannot be told apart from empty.
    /// </summary>
    private int lowestIndex;

	/// <summary>
	/// The OnEnable.
	/// </summary>
	public void OnEnable()
    {
        stack = new Dictionary<int, Action>();
        lowestIndex = -1;
    }

	// Update is called once per frame
	public void Update () {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            HandleEscapePress();
        }
	}

    /// <summary>
    /// Handle escape press.
    /// </summary>
    public void HandleEscapePress ()
    {
        // Only the lowest priority runs per press; that callback is expected to unregister itself.
        if (lowestIndex == -1) return;
        stack[lowestIndex]();
    }

    /// <summary>
    /// Register the specified priority and callback.
    /// </summary>
    /// <param name="priority">Priority. Lower values go first</param>
    /// <param name="callback">Callback.</param>
    public void Register(int priority, Action callback)
    {
        if (stack.ContainsKey(priority))
        {
            Debug.LogError("Escape priority already registered");
            return;
        }
        stack.Add(priority, callback);

        if(lowestIndex == -1 || priority < lowestIndex){
            lowestIndex = priority;
        }
    }

    /// <summary>
    /// Un Register the specified priority.
    /// </summary>
    /// <param name="priority">Priority.</param>
    public void UnRegister(int priority)
    {
        if (!stack.ContainsKey(priority))
        {
            Debug.LogError("Escape priority not registered");
            return;
        }
        stack.Remove(priority);

        // After the lowest entry is removed, the remaining keys are scanned for the new minimum.
        if(lowestIndex == priority){
            lowestIndex = -1;

            foreach( KeyValuePair<int, Action> entry in stack ) {
                if(lowestIndex == -1 || entry.Key < lowestIndex){
                    lowestIndex = entry.Key;
                }
            }
        }

    }

    protected override void Ini()
    {
    }
}
