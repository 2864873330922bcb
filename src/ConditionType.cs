/// <summary>
/// Seven condition kinds, from DestroyTargets to WatchNarrative, marked serializable.
/// </summary>
[System.Serializable]
public enum ConditionType {DestroyTargets, ReachDestination, ProtectTargets, TimeLimit, SubscribeToGlobal, EnableGameObjects, WatchNarrative}
