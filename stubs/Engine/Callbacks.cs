// Stand-in of the native host's editor callback events (not the host's code): the event types
// the plug-in names, and the host's list of registered handlers. The host registers a handler
// per event type (as it does for the editors' callback handlers, which reach Module1's
// On...Callback functions) and sends events to the handlers of that type; the plug-in sends its
// change notices through Module1.CallbackEvent_Send.
using System.Collections.Generic;

internal enum ECallbackEventType
{
    CALLBACK_MapChange,
    CALLBACK_WorldChange,
    CALLBACK_ObjectPropertyChanged,
    CALLBACK_EditorPreModal,
    CALLBACK_EditorPostModal,
    CALLBACK_NewCurrentLevel,
    CALLBACK_RefreshEditor,
    CALLBACK_PreLoadMap,
    CALLBACK_PostLoadMap,
}

internal unsafe delegate void CallbackEventHandler(ECallbackEventType eventType, UObject* inObject);

internal static unsafe partial class Engine
{
    private static readonly List<KeyValuePair<ECallbackEventType, CallbackEventHandler>> s_callbacks = new List<KeyValuePair<ECallbackEventType, CallbackEventHandler>>();

    public static void RegisterCallback(ECallbackEventType eventType, CallbackEventHandler handler)
    {
        lock (s_callbacks)
        {
            s_callbacks.Add(new KeyValuePair<ECallbackEventType, CallbackEventHandler>(eventType, handler));
        }
    }

    /// <summary>
    /// Removes the handler from every event type it was registered for.
    /// </summary>
    public static void UnregisterCallback(CallbackEventHandler handler)
    {
        lock (s_callbacks)
        {
            s_callbacks.RemoveAll(entry => entry.Value == handler);
        }
    }

    /// <summary>
    /// Calls the handlers registered for the event type, in the order they were registered.
    /// </summary>
    public static void SendCallback(ECallbackEventType eventType, UObject* inObject)
    {
        KeyValuePair<ECallbackEventType, CallbackEventHandler>[] callbacks;
        lock (s_callbacks)
        {
            callbacks = s_callbacks.ToArray();
        }
        foreach (KeyValuePair<ECallbackEventType, CallbackEventHandler> entry in callbacks)
        {
            if (entry.Key == eventType)
            {
                entry.Value(eventType, inObject);
            }
        }
    }
}

unsafe internal partial class Module1
{
    internal static unsafe void CallbackEvent_Send(ECallbackEventType eventType, UObject* inObject)
    {
        Engine.SendCallback(eventType, inObject);
    }
}
