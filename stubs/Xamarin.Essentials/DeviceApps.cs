// Stand-in for Xamarin.Essentials' Clipboard, Vibration, Launcher, PhoneDialer, Sms, Email and FeatureNotSupportedException:
// each prints what the device would do or open.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException()
        {
        }

        public FeatureNotSupportedException(string message) : base(message)
        {
        }
    }

    public static class Clipboard
    {
        /// <summary>
        /// The text is only printed and not kept, so unlike Xamarin.Essentials' Clipboard nothing
        /// here holds it to be read back.
        /// </summary>
        public static Task SetTextAsync(string text)
        {
            Console.WriteLine("[Clipboard] " + text);
            return Task.CompletedTask;
        }
    }

    public static class Vibration
    {
        public static void Vibrate(TimeSpan duration) =>
            Console.WriteLine("[Vibration] " + duration.TotalMilliseconds + " ms");
    }

    public static class Launcher
    {
        public static Task OpenAsync(Uri uri)
        {
            Console.WriteLine("[Launcher] open " + uri);
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        public static void Open(string number) => Console.WriteLine("[PhoneDialer] dial " + number);
    }

    public class SmsMessage
    {
        public SmsMessage()
        {
        }

        public SmsMessage(string body, IEnumerable<string> recipients)
        {
            Body = body;
            Recipients = recipients?.ToList() ?? new List<string>();
        }

        public string Body { get; set; }

        public List<string> Recipients { get; set; } = new List<string>();
    }

    public static class Sms
    {
        public static Task ComposeAsync(SmsMessage message)
        {
            Console.WriteLine("[Sms] to " + string.Join(", ", message?.Recipients ?? new List<string>()) + ": " + message?.Body);
            return Task.CompletedTask;
        }
    }

    public class EmailMessage
    {
        public string Subject { get; set; }

        public string Body { get; set; }

        public List<string> To { get; set; } = new List<string>();
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            Console.WriteLine("[Email] to " + string.Join(", ", message?.To ?? new List<string>())
                + " subject \"" + message?.Subject + "\": " + message?.Body);
            return Task.CompletedTask;
        }
    }
}
