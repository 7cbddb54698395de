// Stand-in for the Unity engine: the EventSystem (selection, pointer events), its handler interfaces and FormerlySerializedAs.
using System;
using StandIn;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public interface IDeselectHandler : IEventSystemHandler
    {
        void OnDeselect(BaseEventData eventData);
    }

    /// <summary>The data of a selection event.</summary>
    public class BaseEventData
    {
    }

    /// <summary>The data of a pointer event.</summary>
    public class PointerEventData : BaseEventData
    {
    }

    /// <summary>The one event system; it always exists, outside every scene, and a reset makes a new one.</summary>
    public class EventSystem
    {
        private static EventSystem instance;
        private GameObject selected;

        static EventSystem() => Engine.OnReset += () => instance = null;

        public static EventSystem current => instance ??= new EventSystem();

        public GameObject currentSelectedGameObject => selected != null ? selected : null;

        /// <summary>Deselects the old object (IDeselectHandler), then selects the new one (ISelectHandler).</summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            if (selected == currentSelectedGameObject)
            {
                return;
            }
            var data = new BaseEventData();
            Execute<IDeselectHandler>(currentSelectedGameObject, h => h.OnDeselect(data));
            this.selected = selected;
            Execute<ISelectHandler>(selected, h => h.OnSelect(data));
        }

        /// <summary>Sends an event to every active and enabled handler component on the object; returns whether there was one.</summary>
        internal static bool Execute<T>(GameObject target, Action<T> send) where T : class
        {
            var handled = false;
            foreach (var handler in target != null ? target.GetComponents<T>() : Array.Empty<T>())
            {
                if (handler is Behaviour { isActiveAndEnabled: false })
                {
                    continue;
                }
                handled = true;
                try
                {
                    send(handler);
                }
                catch (Exception e)
                {
                    Engine.Log(e);
                }
            }
            return handled;
        }
    }
}

namespace UnityEngine.Serialization
{
    /// <summary>Names a field's former serialized name (the stand-in reads only current names).</summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) => this.oldName = oldName;

        public string oldName { get; }
    }
}
