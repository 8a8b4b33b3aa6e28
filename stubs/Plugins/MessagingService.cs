// Stands in for FormsToolkit's MessagingService: a stand-in for the phone's toolkit plugin.
// Callbacks are kept by message key; sending a message calls each callback under its key.
using System;
using System.Collections.Generic;

namespace FormsToolkit
{
    public sealed class MessagingService
    {
        readonly Dictionary<string, List<Action<MessagingService>>> subscriptions =
            new Dictionary<string, List<Action<MessagingService>>>();

        MessagingService() { }

        public static MessagingService Current { get; } = new MessagingService();

        public void Subscribe(string message, Action<MessagingService> callback)
        {
            if (!subscriptions.TryGetValue(message, out var callbacks))
                subscriptions[message] = callbacks = new List<Action<MessagingService>>();
            callbacks.Add(callback);
        }

        public void Unsubscribe(string message) => subscriptions.Remove(message);

        public void SendMessage(string message)
        {
            if (subscriptions.TryGetValue(message, out var callbacks))
                foreach (var callback in callbacks.ToArray())
                    callback(this);
        }
    }
}
