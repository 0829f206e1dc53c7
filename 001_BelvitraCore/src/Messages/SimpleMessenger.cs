/*
 * Delivers each sent message at once, on the sender's thread, to the handlers registered under
 * exactly its type T, in the order they were registered. Register adds the recipient, type and
 * handler to one shared list under a lock. Send copies the matching handlers under the same lock
 * and calls them after releasing it, so a handler added during a send first gets the next message.
 * Title, Loading and Dialog are read-only message payloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belvitra.Core.Messages
{
    /// <summary>
    /// Hands a message to every handler registered for its type, on the sender's thread.
    /// </summary>
    public class SimpleMessenger
    {
        /// <summary>
        /// One process-wide instance for callers that don't keep their own.
        /// </summary>
        public static SimpleMessenger Default { get; } = new SimpleMessenger();

        private readonly List<(object Recipient, Type Type, Delegate Handler)> handlers = new List<(object, Type, Delegate)>();

        /// <summary>
        /// Returns the messenger so registrations can be chained.
        /// </summary>
        public SimpleMessenger Register<T>(object recipient, Action<T> handler)
        {
            lock (handlers)
                handlers.Add((recipient, typeof(T), handler));
            return this;
        }

        public void Send<T>(T message)
        {
            List<Action<T>> targets;
            lock (handlers)
                targets = handlers.Where(x => x.Type == typeof(T)).Select(x => (Action<T>)x.Handler).ToList();
            foreach (var handler in targets)
                handler(message);
        }
    }

    public class Title
    {
        public string NewTitle { get; }
        public Title(string newTitle) => NewTitle = newTitle;
    }

    public class Loading
    {
        public bool IsLoading { get; }
        public Loading(bool isLoading) => IsLoading = isLoading;
    }

    public class Dialog
    {
        public enum DialogType { Notification, Popup }

        public string Message { get; }
        public DialogType Type { get; }

        public Dialog(string message, DialogType type = DialogType.Notification)
        {
            Message = message;
            Type = type;
        }
    }
}
