/*
 * Offline only when Unity reports NotReachable; carrier or local networks both count as Online.
 */
using UnityEngine;

public enum CurrentNetworkStatus
{
    Offline,
    Online
}

public class IRVManager : MonoSingleton<IRVManager>
{
    public CurrentNetworkStatus CurrentNetStatus
    {
        get { return Application.internetReachability == NetworkReachability.NotReachable ? CurrentNetworkStatus.Offline : CurrentNetworkStatus.Online; }
    }
}
