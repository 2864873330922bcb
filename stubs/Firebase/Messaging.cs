// Stand-in for Firebase.Messaging (Firebase Cloud Messaging SDK): delivers the messages a test sends.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Firebase.Messaging
{
    public static class FirebaseMessaging
    {
        static FirebaseMessaging()
        {
            EngineHost.OnReset += () => MessageReceived = null;
        }

        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

        /// <summary>
        /// Test-facing: a push message with this data arrives now, as the SDK would deliver it.
        /// </summary>
        public static void SendForTest(IDictionary<string, string> data)
        {
            var message = new FirebaseMessage(new Dictionary<string, string>(data ?? new Dictionary<string, string>()));
            EventHandler<MessageReceivedEventArgs> handler = MessageReceived;
            if (handler != null)
                handler(null, new MessageReceivedEventArgs(message));
        }
    }

    public class FirebaseMessage
    {
        internal FirebaseMessage(IDictionary<string, string> data)
        {
            Data = data;
        }

        public IDictionary<string, string> Data { get; private set; }
    }

    public class MessageReceivedEventArgs : EventArgs
    {
        public MessageReceivedEventArgs(FirebaseMessage message)
        {
            Message = message;
        }

        public FirebaseMessage Message { get; private set; }
    }
}
