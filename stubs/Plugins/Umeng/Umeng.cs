// Stand-in for the Umeng analytics SDK (Umeng). A stand-in: it does not reach the real service; every call is
// recorded and logged.
using System.Collections.Generic;
using UnityEngine;

namespace Umeng
{
    public static class Analytics
    {
        /// <summary>The calls made, in order (stand-in only).</summary>
        public static readonly List<string> Calls = new List<string>();

        public static void Event(string eventId)
        {
            Record("Event " + eventId);
        }

        public static void Event(string eventId, string label)
        {
            Record("Event " + eventId + " " + label);
        }

        internal static void Record(string call)
        {
            Calls.Add(call);
            Debug.Log("[Umeng stand-in] " + call);
        }
    }

    /// <summary>Game analytics: payments, currency bought and given.</summary>
    public static class GA
    {
        public enum PaySource
        {
            AppStore = 1
        }

        // The sources of given currency the SDK accepts (1 to 10), as the game names them.
        public enum BonusSource
        {
            Source1 = 1,
            Source2,
            Source3,
            Source4,
            Source5,
            Source6,
            Source7,
            Source8,
            Source9,
            Source10
        }

        public static void Pay(double cash, PaySource source, double coin)
        {
            Analytics.Record("GA.Pay " + cash + " " + source + " coin " + coin);
        }

        public static void Pay(double cash, PaySource source, string item, int amount, double price)
        {
            Analytics.Record("GA.Pay " + cash + " " + source + " " + item + " x" + amount + " at " + price);
        }

        public static void Bonus(double coin, BonusSource source)
        {
            Analytics.Record("GA.Bonus " + coin + " " + source);
        }

        public static void Buy(string item, int amount, double price)
        {
            Analytics.Record("GA.Buy " + item + " x" + amount + " at " + price);
        }
    }
}
