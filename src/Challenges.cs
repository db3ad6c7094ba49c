/*
 * Holds the serializable array of challenge levels.
 */
using UnityEngine;
using System;

[System.Serializable]
public class Challenges 
{
    public Challenge[] levels;
}
