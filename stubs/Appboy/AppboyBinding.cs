// Stand-in for the Appboy (Braze) SDK's Appboy.AppboyBinding: logs custom events and purchases.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Appboy
{
    public static class AppboyBinding
    {
        public static void LogCustomEvent(string eventName, Dictionary<string, object> properties)
        {
            // Only logs here; the Braze SDK records and sends the event.
            Debug.Log("Appboy.LogCustomEvent " + eventName + Debug.Params(properties));
        }

        public static void LogPurchase(string productId, string currencyCode, decimal price)
        {
            Debug.Log("Appboy.LogPurchase " + productId + " " + currencyCode + " " + price.ToString(CultureInfo.InvariantCulture));
        }
    }
}
