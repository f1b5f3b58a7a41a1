// Stand-in for Plugin.FirebasePushNotification (CrossFirebasePushNotification.Current, its events and event args):
// the device gets a new registration token when the app starts and raises OnTokenRefresh with it once the app
// listens; topic subscriptions are printed. No notification arrives headless, so the other events are never raised.
#pragma warning disable CS0067 // the notification events are raised by no headless source
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

namespace Plugin.FirebasePushNotification
{
    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public FirebasePushNotificationTokenEventArgs(string token) => Token = token;

        public string Token { get; }
    }

    public class FirebasePushNotificationDataEventArgs : EventArgs
    {
        public FirebasePushNotificationDataEventArgs(IDictionary<string, object> data) => Data = data;

        public IDictionary<string, object> Data { get; }
    }

    public class FirebasePushNotificationResponseEventArgs : EventArgs
    {
        public FirebasePushNotificationResponseEventArgs(IDictionary<string, object> data, string identifier = "")
        {
            Data = data;
            Identifier = identifier;
        }

        public IDictionary<string, object> Data { get; }

        public string Identifier { get; }
    }

    public delegate void FirebasePushNotificationTokenEventHandler(object source, FirebasePushNotificationTokenEventArgs e);

    public delegate void FirebasePushNotificationDataEventHandler(object source, FirebasePushNotificationDataEventArgs e);

    public delegate void FirebasePushNotificationResponseEventHandler(object source, FirebasePushNotificationResponseEventArgs e);

    public interface IFirebasePushNotification
    {
        string Token { get; }

        void Subscribe(string topic);

        event FirebasePushNotificationTokenEventHandler OnTokenRefresh;

        event FirebasePushNotificationDataEventHandler OnNotificationReceived;

        event FirebasePushNotificationResponseEventHandler OnNotificationOpened;

        event FirebasePushNotificationResponseEventHandler OnNotificationAction;

        event FirebasePushNotificationDataEventHandler OnNotificationDeleted;
    }

    public static class CrossFirebasePushNotification
    {
        static readonly Lazy<IFirebasePushNotification> s_current = new Lazy<IFirebasePushNotification>(() => new FirebasePushNotificationManager());

        public static IFirebasePushNotification Current => s_current.Value;
    }

    public class FirebasePushNotificationManager : IFirebasePushNotification
    {
        readonly object _lock = new object();
        FirebasePushNotificationTokenEventHandler _onTokenRefresh;
        bool _tokenDelivered;

        public string Token { get; private set; }

        /// <summary>
        /// Only prints the topic and makes sure a token exists, unlike the plugin, whose Subscribe
        /// registers the device for the topic with Firebase Cloud Messaging.
        /// </summary>
        public void Subscribe(string topic)
        {
            Console.WriteLine("[Firebase] subscribed to topic " + topic);
            IssueToken();
        }

        /// <summary>The first listener to token refreshes gets the token the device was issued at start.</summary>
        public event FirebasePushNotificationTokenEventHandler OnTokenRefresh
        {
            add
            {
                lock (_lock)
                    _onTokenRefresh += value;
                // Adding a listener can raise the event here, unlike the plugin, which raises it
                // only when Firebase reports a new token.
                IssueToken();
            }
            remove
            {
                lock (_lock)
                    _onTokenRefresh -= value;
            }
        }

        public event FirebasePushNotificationDataEventHandler OnNotificationReceived;

        public event FirebasePushNotificationResponseEventHandler OnNotificationOpened;

        public event FirebasePushNotificationResponseEventHandler OnNotificationAction;

        public event FirebasePushNotificationDataEventHandler OnNotificationDeleted;

        /// <summary>
        /// Issues the registration token once; it is delivered after the caller returns (on the caller's
        /// synchronization context, i.e. the main thread, when there is one) to the listeners registered by then.
        /// </summary>
        void IssueToken()
        {
            lock (_lock)
            {
                if (Token == null)
                {
                    // The token is made here from 32 random bytes, in URL-safe base64 without
                    // padding; in the plugin it is the registration token Firebase gives the
                    // device.
                    var bytes = new byte[32];
                    using (var random = RandomNumberGenerator.Create())
                        random.GetBytes(bytes);
                    Token = Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
                    Console.WriteLine("[Firebase] token issued " + Token);
                }
                if (_tokenDelivered || _onTokenRefresh == null)
                    return;
                _tokenDelivered = true;
            }

            void Deliver()
            {
                FirebasePushNotificationTokenEventHandler handlers;
                lock (_lock)
                    handlers = _onTokenRefresh;
                handlers?.Invoke(this, new FirebasePushNotificationTokenEventArgs(Token));
            }

            var context = SynchronizationContext.Current;
            if (context != null)
                context.Post(_ => Deliver(), null);
            else
                Task.Run(Deliver);
        }
    }
}
