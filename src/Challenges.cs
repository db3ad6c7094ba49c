using UnityEngine;
using System;
using Boo.Lang;
using UnityScript.Lang;

[System.Serializable]
public class Challenges 
{
    /// <summary>
    /// One entry per challenge level.
    /// </summary>
    public Challenge[] levels;
}
