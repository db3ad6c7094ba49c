/*
 * Sounds and grip numbers for one ground surface; GameControl.Surf holds one per surface number.
 */
using UnityEngine;
using System;

[System.Serializable]
public class Surface 
{
    public AudioClip S; // slide sound
    public AudioClip G; // rolling sound
    public float SpeedStart;
    public float SpeedEnd;
    public float SpeedValue;
    public float SlipStart;
    public float SlipEnd;
    public float SlipValue;
    public float MultiplyF;
    public float MultiplyS;
    public float Brake;
}
