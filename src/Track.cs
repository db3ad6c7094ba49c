/*
 * Per-track data; here only the dust texture.
 */
using UnityEngine;
using System;

[System.Serializable]
public class Track 
{
    public Texture DustTex;
}
