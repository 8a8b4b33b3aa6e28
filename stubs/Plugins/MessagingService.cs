// Stands in for FormsToolkit's MessagingService: a stand-in for the phone's toolkit plugin.
// Callbacks are kept by message key; sending a message calls each callback under its key.
using System;
using System.Collections.Generic;

namespace FormsToolkit
{
    public sealed class MessagingService
    {
        static readonly MessagingService current = new MessagingService();

        readonly object gate = new object();
        readonly Dictionary<string, List<Action<MessagingService>>> subscriptions =
            new Dictionary<string, List<Action<MessagingService>>>();

        MessagingService() { }

        public static MessagingService Current => current;

        public void Subscribe(string message, Action<MessagingService> callback)
        {
            if (message == null) throw new ArgumentNullException(nameof(message));
            if (callback == null) throw new ArgumentNullException(nameof(callback));
            lock (gate)
            {
                if (!subscriptions.TryGetValue(message, out var callbacks))
                    subscriptions[message] = callbacks = new List<Action<MessagingService>>();
                callbacks.Add(callback);
            }
        }

        public void Unsubscribe(string message)
        {
            if (message == null) throw new ArgumentNullException(nameof(message));
            lock (gate)
                subscriptions.Remove(message);
        }

        public void SendMessage(string message)
        {
            if (message == null) throw new ArgumentNullException(nameof(message));
            Action<MessagingService>[] callbacks;
            lock (gate)
            {
                if (!subscriptions.TryGetValue(message, out var list))
                    return;
                callbacks = list.ToArray();
            }
            foreach (var callback in callbacks)
                callback(this);
        }
    }
}
