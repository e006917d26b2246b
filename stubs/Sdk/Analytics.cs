// Stands in for the Umeng analytics SDK (Umeng.Analytics): no service here; each call is recorded in Calls and printed.
using System;
using System.Collections.Generic;

namespace Umeng
{
    public static class Analytics
    {
        public static readonly List<string> Calls = new List<string>();

        /// <summary>Where the calls are printed; null prints nothing.</summary>
        public static Action<string> Print = Console.WriteLine;

        static void Record(string call)
        {
            Calls.Add(call);
            Print?.Invoke("[Umeng] " + call);
        }

        public static void StartWithAppKeyAndChannelId(string appKey, string channelId)
        {
            Record("StartWithAppKeyAndChannelId(" + appKey + ", " + channelId + ")");
        }

        public static void EnableActivityDurationTrack(bool value)
        {
            Record("EnableActivityDurationTrack(" + value + ")");
        }

        public static void Event(string eventId)
        {
            Record("Event(" + eventId + ")");
        }

        public static void Event(string eventId, string label)
        {
            Record("Event(" + eventId + ", " + label + ")");
        }

        public static void PageBegin(string pageName)
        {
            Record("PageBegin(" + pageName + ")");
        }

        public static void PageEnd(string pageName)
        {
            Record("PageEnd(" + pageName + ")");
        }
    }
}
