// Stand-in for Behavior Designer's ExternalBehavior/ExternalBehaviorTree assets: a tree (root task and variables) that Behaviors copy and run.
using System.Collections.Generic;
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime
{
    /// <summary>
    /// A tree made in code: RootTask with its children, and the tree's named Variables. Each Behavior
    /// given this asset runs its own copy, so agents do not share task state.
    /// </summary>
    public abstract class ExternalBehavior : ScriptableObject
    {
        public Task RootTask;
        public List<SharedVariable> Variables = new List<SharedVariable>();

        /// <summary>Adds the variable under name, or replaces the one of that name.</summary>
        public void SetVariable(string name, SharedVariable item)
        {
            if (item == null)
            {
                return;
            }
            item.Name = name;
            item.IsShared = true;
            SharedVariable old = Behavior.FindByName(Variables, name);
            if (old != null)
            {
                Variables[Variables.IndexOf(old)] = item;
            }
            else
            {
                Variables.Add(item);
            }
        }
    }

    public class ExternalBehaviorTree : ExternalBehavior
    {
    }
}
