/*
 * Sends a screen-view hit through WWW, built from PRSettings and the screen size that SetRes
 * stores. SetRes must run before LogScreen and every PRSettings string must be set, since
 * Uri.EscapeDataString throws on null.
 */
using UnityEngine;
using System;

public static class GoogleAnalytics 
{
    private static string resolution;

    public static void SetRes()
    {
        resolution = Screen.width + "x" + Screen.height;
    }

    /// <summary>
    /// Sends one screen-view hit of the Measurement Protocol with the values PRSettings holds.
    /// </summary>
    public static void LogScreen(string title)
    {
        // Each value is percent-escaped, so an app name of Race Store1 goes out as Race%20Store1.
        new WWW("http://www.google-analytics.com/collect?v=1&tid=" + Uri.EscapeDataString(PRSettings.propertyID)
            + "&cid=" + Uri.EscapeDataString(PRSettings.clientID) + "&t=screenview&an=" + Uri.EscapeDataString(PRSettings.appName)
            + "&aid=" + Uri.EscapeDataString(PRSettings.bundleID) + "&av=" + Uri.EscapeDataString(PRSettings.appVersion)
            + "&sr=" + Uri.EscapeDataString(resolution) + "&cd=" + Uri.EscapeDataString(title));
    }
}
