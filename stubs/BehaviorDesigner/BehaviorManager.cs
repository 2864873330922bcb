// Stand-in for Behavior Designer's BehaviorDesigner.Runtime.BehaviorManager: the list of running trees.
using System.Collections.Generic;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    /// <summary>Made when the first tree starts; lists every running Behavior.</summary>
    public class BehaviorManager
    {
        /// <summary>
        /// Created on the first Register as a plain object, unlike Behavior Designer, where
        /// BehaviorManager is a MonoBehaviour component on a scene GameObject.
        /// </summary>
        public static BehaviorManager instance;

        static BehaviorManager()
        {
            EngineHost.OnReset += () => instance = null;
        }

        public class BehaviorTree
        {
            public Behavior behavior;
        }

        readonly List<BehaviorTree> behaviorTrees = new List<BehaviorTree>();

        public List<BehaviorTree> BehaviorTrees
        {
            get { return behaviorTrees; }
        }

        internal static void Register(Behavior behavior)
        {
            if (instance == null)
            {
                instance = new BehaviorManager();
            }
            for (int i = 0; i < instance.behaviorTrees.Count; i++)
            {
                if (instance.behaviorTrees[i].behavior == behavior)
                {
                    return;
                }
            }
            BehaviorTree entry = new BehaviorTree();
            entry.behavior = behavior;
            instance.behaviorTrees.Add(entry);
        }

        internal static void Unregister(Behavior behavior)
        {
            if (instance == null)
            {
                return;
            }
            instance.behaviorTrees.RemoveAll(e => ReferenceEquals(e.behavior, behavior));
        }
    }
}
