// Stand-in for Behavior Designer's BehaviorDesigner.Runtime.Behavior/BehaviorTree components: run a task tree each frame and hold its variables and events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime
{
    /// <summary>
    /// Runs its own copy of ExternalBehavior's tree. Start (and OnEnable after that) starts the tree:
    /// every task gets OnAwake once (OnBehaviorRestart when a stopped tree starts again), then each
    /// Update ticks the tree from the root, following the TaskStatus each task returns. OnDisable stops it (OnEnd on running tasks, then
    /// OnBehaviorComplete on all).
    /// Task fields of a SharedVariable kind are bound to the tree variable named by the field's
    /// variable Name or, without one, by the field's own name (case ignored); a variable marked
    /// IsGlobal binds to GlobalVariables.
    /// </summary>
    public abstract class Behavior : MonoBehaviour
    {
        [SerializeField] ExternalBehavior externalBehavior;
        [SerializeField] bool startWhenEnabled = true;
        [SerializeField] bool restartWhenComplete;

        Task root;
        List<Task> tasks = new List<Task>();
        List<SharedVariable> variables = new List<SharedVariable>();
        Dictionary<string, List<System.Action>> events = new Dictionary<string, List<System.Action>>();
        Behavior stateOwner;
        bool awakened;
        bool running;
        bool hasStarted;

        public ExternalBehavior ExternalBehavior
        {
            get { return externalBehavior; }
            set
            {
                bool restart = running || (hasStarted && startWhenEnabled && enabled && gameObject.activeInHierarchy);
                DisableBehavior();
                externalBehavior = value;
                EnsureOwned();
                BuildFrom(value != null ? value.RootTask : null, value != null ? value.Variables : null, true);
                if (restart)
                {
                    EnableBehavior();
                }
            }
        }

        public bool RestartWhenComplete
        {
            get { return restartWhenComplete; }
            set { restartWhenComplete = value; }
        }

        /// <summary>Running while the tree runs; then the root's final Success or Failure.</summary>
        public TaskStatus ExecutionStatus { get; private set; }

        #region Unity messages

        protected virtual void Start()
        {
            hasStarted = true;
            if (startWhenEnabled)
            {
                EnableBehavior();
            }
        }

        protected virtual void OnEnable()
        {
            if (hasStarted && startWhenEnabled)
            {
                EnableBehavior();
            }
        }

        protected virtual void OnDisable()
        {
            DisableBehavior();
        }

        protected virtual void OnDestroy()
        {
            DisableBehavior();
            BehaviorManager.Unregister(this);
        }

        /// <summary>
        /// This stub ticks its tree here, once per frame in the component's own Update while
        /// running. In Behavior Designer, the BehaviorManager component ticks the registered trees
        /// instead, at the update interval it is set to.
        /// </summary>
        protected virtual void Update()
        {
            if (running)
            {
                Tick();
            }
        }

        #endregion

        #region Starting and stopping

        public void EnableBehavior()
        {
            if (running)
            {
                return;
            }
            EnsureOwned();
            if (root == null)
            {
                return;
            }
            if (!awakened)
            {
                awakened = true;
                for (int i = 0; i < tasks.Count; i++)
                {
                    tasks[i].OnAwake();
                }
            }
            else
            {
                for (int i = 0; i < tasks.Count; i++)
                {
                    tasks[i].OnBehaviorRestart();
                }
            }
            running = true;
            ExecutionStatus = TaskStatus.Running;
            BehaviorManager.Register(this);
        }

        public void DisableBehavior()
        {
            if (!running)
            {
                return;
            }
            running = false;
            AbortBranch(root);
            for (int i = 0; i < tasks.Count; i++)
            {
                tasks[i].OnBehaviorComplete();
            }
            BehaviorManager.Unregister(this);
        }

        #endregion

        #region Running the tree

        void Tick()
        {
            TaskStatus status = Execute(root);
            if (status == TaskStatus.Running)
            {
                return;
            }
            ExecutionStatus = status;
            if (!restartWhenComplete)
            {
                running = false;
                for (int i = 0; i < tasks.Count; i++)
                {
                    tasks[i].OnBehaviorComplete();
                }
                BehaviorManager.Unregister(this);
            }
        }

        TaskStatus Execute(Task task)
        {
            if (!task.started)
            {
                task.started = true;
                task.OnStart();
            }
            ParentTask parent = task as ParentTask;
            TaskStatus status = parent != null ? RunParent(parent) : task.OnUpdate();
            task.lastStatus = status;
            if (status != TaskStatus.Running && task.started)
            {
                task.started = false;
                task.OnEnd();
            }
            return status;
        }

        /// <summary>
        /// Resumes the running child, then keeps running the child at CurrentChildIndex while
        /// CanExecute; a child index met twice in one tick ends the tick as Running.
        /// </summary>
        TaskStatus RunParent(ParentTask parent)
        {
            TaskStatus status = TaskStatus.Inactive;
            int last = -1;
            if (parent.runningChild != null)
            {
                int abortAt = FindConditionalAbort(parent);
                if (abortAt >= 0)
                {
                    AbortBranch(parent.runningChild);
                    parent.runningChild = null;
                    parent.runningIndex = -1;
                    parent.OnConditionalAbort(abortAt);
                }
                else
                {
                    Task child = parent.runningChild;
                    status = Execute(child);
                    if (status == TaskStatus.Running)
                    {
                        return status;
                    }
                    last = parent.runningIndex;
                    parent.runningChild = null;
                    parent.runningIndex = -1;
                    parent.OnChildExecuted(status);
                }
            }
            while (parent.CanExecute())
            {
                int index = parent.CurrentChildIndex();
                if (index == last)
                {
                    return TaskStatus.Running;
                }
                if (index < 0 || index >= parent.Children.Count)
                {
                    break;
                }
                last = index;
                Task child = parent.Children[index];
                status = Execute(child);
                if (status == TaskStatus.Running)
                {
                    parent.runningChild = child;
                    parent.runningIndex = index;
                    return status;
                }
                parent.OnChildExecuted(status);
            }
            return status == TaskStatus.Inactive ? TaskStatus.Failure : status;
        }

        /// <summary>
        /// Re-checks the conditionals before the running child: the parent's own (abort Self/Both)
        /// and those of earlier composite siblings with abort LowerPriority/Both. Returns the index of
        /// the earlier child whose conditional changed its result, or -1.
        /// </summary>
        int FindConditionalAbort(ParentTask parent)
        {
            Composite self = parent as Composite;
            bool selfAbort = self != null && (self.AbortType == AbortType.Self || self.AbortType == AbortType.Both);
            for (int i = 0; i < parent.runningIndex && i < parent.Children.Count; i++)
            {
                Task child = parent.Children[i];
                if (selfAbort && child is Conditional && Changed(child))
                {
                    return i;
                }
                Composite composite = child as Composite;
                if (composite != null && (composite.AbortType == AbortType.LowerPriority || composite.AbortType == AbortType.Both))
                {
                    for (int j = 0; j < composite.Children.Count; j++)
                    {
                        if (composite.Children[j] is Conditional && Changed(composite.Children[j]))
                        {
                            return i;
                        }
                    }
                }
            }
            return -1;
        }

        static bool Changed(Task conditional)
        {
            if (conditional.lastStatus != TaskStatus.Success && conditional.lastStatus != TaskStatus.Failure)
            {
                return false;
            }
            TaskStatus now = conditional.OnUpdate();
            bool changed = now != conditional.lastStatus;
            conditional.lastStatus = now;
            return changed;
        }

        /// <summary>Ends a running branch: OnEnd on every running task in it, deepest first.</summary>
        static void AbortBranch(Task task)
        {
            if (task == null)
            {
                return;
            }
            ParentTask parent = task as ParentTask;
            if (parent != null && parent.runningChild != null)
            {
                Task child = parent.runningChild;
                parent.runningChild = null;
                parent.runningIndex = -1;
                AbortBranch(child);
            }
            if (task.started)
            {
                task.started = false;
                task.OnEnd();
            }
        }

        #endregion

        #region Variables

        public SharedVariable GetVariable(string name)
        {
            EnsureOwned();
            return FindByName(variables, name);
        }

        /// <summary>Makes item the tree variable called name and binds the tasks' fields to it.</summary>
        public void SetVariable(string name, SharedVariable item)
        {
            EnsureOwned();
            if (item == null)
            {
                return;
            }
            item.Name = name;
            item.IsShared = true;
            SharedVariable old = FindByName(variables, name);
            if (old != null)
            {
                variables[variables.IndexOf(old)] = item;
            }
            else
            {
                variables.Add(item);
            }
            Bind();
        }

        /// <summary>
        /// Sets the value of the tree variable called name; without one, a variable of the kind the
        /// tasks' field of that name has (or of the value's kind) is made.
        /// </summary>
        public void SetVariableValue(string name, object value)
        {
            EnsureOwned();
            object raw = value is SharedVariable ? ((SharedVariable)value).GetValue() : value;
            SharedVariable existing = FindByName(variables, name);
            if (existing != null)
            {
                existing.SetValue(raw);
                return;
            }
            Type kind = FieldKindFor(name) ?? KindForValue(raw);
            if (kind == null)
            {
                Debug.LogError("Error: No variable exists with name " + name);
                return;
            }
            SharedVariable made = (SharedVariable)Activator.CreateInstance(kind);
            made.SetValue(raw);
            SetVariable(name, made);
        }

        public T FindTask<T>() where T : Task
        {
            EnsureOwned();
            for (int i = 0; i < tasks.Count; i++)
            {
                if (tasks[i] is T)
                {
                    return (T)tasks[i];
                }
            }
            return null;
        }

        internal static SharedVariable FindByName(List<SharedVariable> list, string name)
        {
            if (list == null || name == null)
            {
                return null;
            }
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] != null && list[i].Name == name)
                {
                    return list[i];
                }
            }
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] != null && string.Equals(list[i].Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return list[i];
                }
            }
            return null;
        }

        Type FieldKindFor(string name)
        {
            for (int i = 0; i < tasks.Count; i++)
            {
                foreach (FieldInfo field in SerializedFields(tasks[i].GetType()))
                {
                    if (!typeof(SharedVariable).IsAssignableFrom(field.FieldType) || field.FieldType.IsAbstract)
                    {
                        continue;
                    }
                    if (string.Equals(BindingKey(field, tasks[i]), name, StringComparison.OrdinalIgnoreCase))
                    {
                        return field.FieldType;
                    }
                }
            }
            return null;
        }

        static Type KindForValue(object value)
        {
            if (value is float || value is double) return typeof(SharedFloat);
            if (value is int) return typeof(SharedInt);
            if (value is bool) return typeof(SharedBool);
            if (value is string) return typeof(SharedString);
            if (value is GameObject) return typeof(SharedGameObject);
            if (value is Transform) return typeof(SharedTransform);
            if (value is List<GameObject>) return typeof(SharedGameObjectList);
            if (value is List<Transform>) return typeof(SharedTransformList);
            if (value is UnityEngine.Object) return typeof(SharedObject);
            return null;
        }

        static string BindingKey(FieldInfo field, Task task)
        {
            SharedVariable current = field.GetValue(task) as SharedVariable;
            return current != null && !string.IsNullOrEmpty(current.Name) ? current.Name : field.Name;
        }

        /// <summary>Points every task's shared field at the tree (or global) variable it is bound to.</summary>
        void Bind()
        {
            for (int i = 0; i < tasks.Count; i++)
            {
                Task task = tasks[i];
                foreach (FieldInfo field in SerializedFields(task.GetType()))
                {
                    if (!typeof(SharedVariable).IsAssignableFrom(field.FieldType))
                    {
                        continue;
                    }
                    SharedVariable current = (SharedVariable)field.GetValue(task);
                    string key = BindingKey(field, task);
                    SharedVariable target;
                    if (current != null && current.IsGlobal)
                    {
                        target = GlobalVariables.Instance.GetVariable(key);
                        if (target == null)
                        {
                            GlobalVariables.Instance.SetVariable(key, current);
                            continue;
                        }
                    }
                    else
                    {
                        target = FindByName(variables, key);
                    }
                    if (target != null && !ReferenceEquals(target, current) && field.FieldType.IsInstanceOfType(target))
                    {
                        field.SetValue(task, target);
                    }
                }
            }
        }

        #endregion

        #region Events

        /// <summary>Calls every handler registered for name (Owner.RegisterEvent in a task).</summary>
        public void SendEvent(string name)
        {
            List<System.Action> handlers;
            if (name == null || !events.TryGetValue(name, out handlers))
            {
                return;
            }
            System.Action[] copy = handlers.ToArray();
            for (int i = 0; i < copy.Length; i++)
            {
                copy[i]();
            }
        }

        public void RegisterEvent(string name, System.Action handler)
        {
            EnsureOwned();
            List<System.Action> handlers;
            if (!events.TryGetValue(name, out handlers))
            {
                handlers = new List<System.Action>();
                events[name] = handlers;
            }
            handlers.Add(handler);
        }

        #endregion

        #region Building this Behavior's own copy of the tree

        /// <summary>
        /// A Behavior copied by Instantiate shares its source's tree; it gets its own copy here, as a
        /// fresh component gets one from its ExternalBehavior.
        /// </summary>
        void EnsureOwned()
        {
            if (ReferenceEquals(stateOwner, this))
            {
                return;
            }
            if (ReferenceEquals(stateOwner, null))
            {
                variables = new List<SharedVariable>();
                BuildFrom(externalBehavior != null ? externalBehavior.RootTask : null, externalBehavior != null ? externalBehavior.Variables : null, false);
            }
            else
            {
                List<SharedVariable> sourceVariables = variables;
                variables = new List<SharedVariable>();
                BuildFrom(root, sourceVariables, false);
            }
        }

        void BuildFrom(Task templateRoot, List<SharedVariable> templateVariables, bool keepOwnVariables)
        {
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<SharedVariable> copied = new List<SharedVariable>();
            if (templateVariables != null)
            {
                for (int i = 0; i < templateVariables.Count; i++)
                {
                    if (templateVariables[i] != null)
                    {
                        copied.Add(CopyVariable(templateVariables[i], map));
                    }
                }
            }
            Task newRoot = CloneTask(templateRoot, map, copied);
            if (keepOwnVariables && variables != null)
            {
                for (int i = 0; i < variables.Count; i++)
                {
                    if (variables[i] != null && FindByName(copied, variables[i].Name) == null)
                    {
                        copied.Add(variables[i]);
                    }
                }
            }
            variables = copied;
            root = newRoot;
            tasks = new List<Task>();
            Collect(root, tasks);
            for (int i = 0; i < tasks.Count; i++)
            {
                tasks[i].SetOwner(this);
                FillSharedFields(tasks[i]);
            }
            events = new Dictionary<string, List<System.Action>>();
            stateOwner = this;
            awakened = false;
            running = false;
            Bind();
        }

        static void Collect(Task task, List<Task> into)
        {
            if (task == null || into.Contains(task))
            {
                return;
            }
            into.Add(task);
            ParentTask parent = task as ParentTask;
            if (parent != null)
            {
                for (int i = 0; i < parent.Children.Count; i++)
                {
                    Collect(parent.Children[i], into);
                }
            }
        }

        /// <summary>Serialized shared fields left null get a new variable, as loading a tree gives them.</summary>
        static void FillSharedFields(Task task)
        {
            foreach (FieldInfo field in SerializedFields(task.GetType()))
            {
                if (typeof(SharedVariable).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract && field.GetValue(task) == null)
                {
                    field.SetValue(task, Activator.CreateInstance(field.FieldType));
                }
            }
        }

        static SharedVariable CopyVariable(SharedVariable variable, Dictionary<object, object> map)
        {
            if (variable == null || variable.IsGlobal)
            {
                return variable;
            }
            object done;
            if (map.TryGetValue(variable, out done))
            {
                return (SharedVariable)done;
            }
            SharedVariable copy = variable.Copy();
            map[variable] = copy;
            return copy;
        }

        /// <summary>
        /// A new task of the same kind (its constructor and field initialisers run) with the
        /// serialized fields copied; child tasks and shared variables are copied too, and a
        /// BehaviorReference becomes a copy of the tree it references.
        /// </summary>
        static Task CloneTask(Task task, Dictionary<object, object> map, List<SharedVariable> treeVariables)
        {
            if (task == null)
            {
                return null;
            }
            object done;
            if (map.TryGetValue(task, out done))
            {
                return (Task)done;
            }
            BehaviorReference reference = task as BehaviorReference;
            if (reference != null)
            {
                ExternalBehavior[] referenced = reference.GetExternalBehaviors();
                if (referenced != null && referenced.Length > 0 && referenced[0] != null && referenced[0].RootTask != null)
                {
                    map[task] = null;
                    if (referenced[0].Variables != null)
                    {
                        foreach (SharedVariable v in referenced[0].Variables)
                        {
                            if (v != null && FindByName(treeVariables, v.Name) == null)
                            {
                                treeVariables.Add(CopyVariable(v, map));
                            }
                        }
                    }
                    Task expanded = CloneTask(referenced[0].RootTask, map, treeVariables);
                    map[task] = expanded;
                    return expanded;
                }
            }
            Task copy = (Task)Activator.CreateInstance(task.GetType(), true);
            map[task] = copy;
            foreach (FieldInfo field in SerializedFields(task.GetType()))
            {
                field.SetValue(copy, CloneValue(field.GetValue(task), map, treeVariables));
            }
            copy.FriendlyName = task.FriendlyName;
            ParentTask parent = task as ParentTask;
            if (parent != null)
            {
                List<Task> children = new List<Task>();
                for (int i = 0; i < parent.Children.Count; i++)
                {
                    Task child = CloneTask(parent.Children[i], map, treeVariables);
                    if (child != null)
                    {
                        children.Add(child);
                    }
                }
                ((ParentTask)copy).Children = children;
            }
            Composite composite = task as Composite;
            if (composite != null)
            {
                ((Composite)copy).AbortType = composite.AbortType;
            }
            return copy;
        }

        static object CloneValue(object value, Dictionary<object, object> map, List<SharedVariable> treeVariables)
        {
            if (value == null)
            {
                return null;
            }
            if (value is Task)
            {
                return CloneTask((Task)value, map, treeVariables);
            }
            if (value is SharedVariable)
            {
                return CopyVariable((SharedVariable)value, map);
            }
            Type type = value.GetType();
            if (type.IsArray)
            {
                Array source = (Array)value;
                Array copy = (Array)source.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    object item = copy.GetValue(i);
                    if (item is Task || item is SharedVariable)
                    {
                        copy.SetValue(CloneValue(item, map, treeVariables), i);
                    }
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    copy.Add(item is Task || item is SharedVariable ? CloneValue(item, map, treeVariables) : item);
                }
                return copy;
            }
            return value;
        }

        static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

        /// <summary>Public fields and [SerializeField] ones, of the task's class and its bases below Task.</summary>
        static List<FieldInfo> SerializedFields(Type type)
        {
            List<FieldInfo> fields;
            if (fieldCache.TryGetValue(type, out fields))
            {
                return fields;
            }
            fields = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Task); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField), true))
                    {
                        fields.Add(field);
                    }
                }
            }
            fieldCache[type] = fields;
            return fields;
        }

        #endregion
    }

    public class BehaviorTree : Behavior
    {
    }
}
