// Stand-in for the ad network's SDK (the scripts name none): ads are filled at once on load, a show plays a
// loaded ad to its end and uses it up, the banner only logs. No real ad is fetched or shown.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AdNetwork
{
    private static readonly HashSet<string> loadedUnits = new HashSet<string>();

    public static void Load(string unitId)
    {
        Debug.Log("AdNetwork.Load " + unitId);
        loadedUnits.Add(unitId);
    }

    public static bool IsLoaded(string unitId)
    {
        return loadedUnits.Contains(unitId);
    }

    /// <summary>
    /// Returns false when no ad is loaded for the unit; otherwise plays it and calls onComplete(watched to the end).
    /// </summary>
    public static bool Show(string unitId, Action<bool> onComplete)
    {
        if (!loadedUnits.Remove(unitId))
        {
            return false;
        }
        Debug.Log("AdNetwork.Show " + unitId);
        onComplete(true);
        return true;
    }

    public static void ShowBanner(string unitId)
    {
        Debug.Log("AdNetwork.ShowBanner " + unitId);
    }
}
