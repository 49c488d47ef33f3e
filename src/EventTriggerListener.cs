/*
 * Forwards EventSystem pointer and selection events on a GameObject to delegate fields that other
 * scripts assign. Get returns the listener already on the object or adds one, so repeated calls on
 * the same object share one component and its handlers. Each override calls its delegate only when
 * it is set, passing the object that received the event.
 */
using UnityEngine;
using UnityEngine.EventSystems;
public class EventTriggerListener : UnityEngine.EventSystems.EventTrigger
{
    public delegate void VoidDelegate(GameObject go, PointerEventData data);
    public delegate void BaseDelegate(GameObject go);
    /// <summary>
    /// These are public delegate fields: assigning with = replaces any earlier handler, while +=
    /// chains handlers.
    /// </summary>
    public VoidDelegate onClick;
    public VoidDelegate onDown ;
    public VoidDelegate onEnter;
    public VoidDelegate onExit ;
    public VoidDelegate onUp ;
    public VoidDelegate onDrag;
    public BaseDelegate onSelect;
    public BaseDelegate onUpdateSelect;
    static public EventTriggerListener Get(GameObject go)
    {
        EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
        if (listener ==  null)
        {
            listener = go.AddComponent<EventTriggerListener>();
        }
        return listener;
    }

    /// <summary>
    /// The overrides do not call the base EventTrigger methods, so entries configured on the
    /// trigger in the Inspector do not run.
    /// </summary>
    public override void OnPointerClick(PointerEventData eventData)
    {
        if (onClick != null)
        {
            onClick(gameObject, eventData);
        }
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        if (onDown != null)
        {
            onDown(gameObject, eventData);
        }
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (onEnter != null)
        {
            onEnter(gameObject, eventData);
        }
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        if (onExit != null)
        {
            onExit(gameObject, eventData);
        }
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        if (onUp != null)
        {
            onUp(gameObject, eventData);
        }
    }

    public override void OnSelect(BaseEventData eventData)
    {
        if (onSelect != null)
        {
            onSelect(gameObject);
        }
    }

    public override void OnUpdateSelected(BaseEventData eventData)
    {
        if (onUpdateSelect != null)
        {
            onUpdateSelect(gameObject);
        }
    }

    public override void OnDrag(PointerEventData eventData)
    {
        if (onDrag != null)
        {
            onDrag(gameObject, eventData);
        }
    }
}
