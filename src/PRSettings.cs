/*
 * Global values set during the splash scene and read by GoogleAnalytics for each hit.
 */
using UnityEngine;
using System;

public static class PRSettings 
{
    public static int Store;
    public static string bundleID;
    public static string appName;
    public static string propertyID;
    public static string appVersion;
    public static string clientID;
}
