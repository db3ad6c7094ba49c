/*
 * Holds one wheel's collider, brake and tire transforms, steer and drive flags, and its surf,
 * groundforce, slip and susPosition values.
 */
using UnityEngine;
using System;

[System.Serializable]
public class Wheel 
{
    public WheelCollider collider;
    public Transform brakeGraphic;
    public Transform tireGraphic;
    public bool steerWheel;
    public bool driveWheel;
    public int surf;
    public float groundforce;
    public float slipF;
    public float slipS;
    public float susPosition;
}
