using UnityEngine;
using System;
using Boo.Lang;
using UnityScript.Lang;

public static class PRSettings 
{
    public static int Store;
    public static string bundleID;
    public static string appName;
    public static string propertyID;
    public static string appVersion;
    public static string clientID;
}
