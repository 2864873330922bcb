// Stand-in for Behavior Designer's BehaviorDesigner.Runtime.GlobalVariables: the named variables every tree can read.
using System.Collections.Generic;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    public class GlobalVariables
    {
        static GlobalVariables instance;

        static GlobalVariables()
        {
            EngineHost.OnReset += () => instance = null;
        }

        public static GlobalVariables Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GlobalVariables();
                }
                return instance;
            }
        }

        readonly List<SharedVariable> variables = new List<SharedVariable>();

        public SharedVariable GetVariable(string name)
        {
            return Behavior.FindByName(variables, name);
        }

        /// <summary>
        /// A variable of that name and kind takes the new value (so tasks bound to it see the
        /// change); otherwise item becomes the global variable of that name.
        /// </summary>
        public void SetVariable(string name, SharedVariable item)
        {
            if (item == null)
            {
                return;
            }
            SharedVariable existing = GetVariable(name);
            if (existing != null && existing != item && existing.GetType() == item.GetType())
            {
                existing.SetValue(item.GetValue());
                return;
            }
            item.Name = name;
            item.IsGlobal = true;
            if (existing != null)
            {
                variables[variables.IndexOf(existing)] = item;
            }
            else
            {
                variables.Add(item);
            }
        }
    }
}
