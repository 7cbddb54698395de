// Stand-in for the Unity engine: UnityEvent with runtime listeners and serialized persistent calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>How a persistent call's stored argument is read.</summary>
    public enum PersistentArgument
    {
        None,
        Bool,
        Number,
        String,
    }

    /// <summary>A call set up in a prefab: a public method of the target, with a fixed argument or the event's own.</summary>
    [Serializable]
    public class PersistentCall
    {
        [SerializeField] private Object target;
        [SerializeField] private string method;
        [SerializeField] private PersistentArgument kind;
        [SerializeField] private string argument;

        public PersistentCall(Object target, string method, PersistentArgument kind, string argument)
        {
            this.target = target;
            this.method = method;
            this.kind = kind;
            this.argument = argument;
        }

        /// <summary>Calls the method; the stored argument (if any) is converted to the parameter type.</summary>
        internal void Invoke(object[] eventArgs)
        {
            if (target == null)
            {
                return;
            }
            var args = kind switch
            {
                PersistentArgument.Bool => new object[] { bool.Parse(argument) },
                PersistentArgument.Number => new object[] { double.Parse(argument, CultureInfo.InvariantCulture) },
                PersistentArgument.String => new object[] { argument },
                _ => eventArgs,
            };
            var methods = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(m => m.Name == method).ToList();
            var chosen = methods.FirstOrDefault(m => m.GetParameters().Length == args.Length)
                ?? methods.FirstOrDefault(m => kind == PersistentArgument.None && m.GetParameters().Length == 0)
                ?? throw new MissingMethodException(target.GetType().Name, method);
            var parameters = chosen.GetParameters();
            var values = parameters.Select((p, i) => Fit(args[i], p.ParameterType)).ToArray();
            chosen.Invoke(target, BindingFlags.DoNotWrapExceptions, null, values, CultureInfo.InvariantCulture);
        }

        private static object Fit(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type.IsEnum)
            {
                return value is string text ? Enum.Parse(type, text) : Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>The persistent calls every UnityEvent carries; Instantiate copies them with the event.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] private List<PersistentCall> persistentCalls = new List<PersistentCall>();

        internal List<PersistentCall> Calls => persistentCalls ??= new List<PersistentCall>();

        /// <summary>Persistent calls first, then the runtime listeners (a copy, so listeners may change the list).</summary>
        protected void Invoke<TAction>(object[] args, List<TAction> listeners, Action<TAction> call)
        {
            foreach (var persistent in Calls.ToArray())
            {
                persistent.Invoke(args);
            }
            foreach (var listener in listeners?.ToArray() ?? Array.Empty<TAction>())
            {
                call(listener);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] private List<UnityAction> listeners;

        public void AddListener(UnityAction call) => (listeners ??= new List<UnityAction>()).Add(call);

        public void RemoveListener(UnityAction call) => listeners?.Remove(call);

        /// <summary>Removes the runtime listeners only; persistent calls stay.</summary>
        public void RemoveAllListeners() => listeners?.Clear();

        public void Invoke() => Invoke(Array.Empty<object>(), listeners, l => l());
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] private List<UnityAction<T0>> listeners;

        public void AddListener(UnityAction<T0> call) => (listeners ??= new List<UnityAction<T0>>()).Add(call);

        public void RemoveListener(UnityAction<T0> call) => listeners?.Remove(call);

        /// <summary>Removes the runtime listeners only; persistent calls stay.</summary>
        public void RemoveAllListeners() => listeners?.Clear();

        public void Invoke(T0 arg0) => Invoke(new object[] { arg0 }, listeners, l => l(arg0));
    }
}
