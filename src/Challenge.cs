/*
 * Data for one challenge level, with per-car arrays indexed by car.
 */
using UnityEngine;
using System;

[System.Serializable]
public class Challenge 
{
    public int game_type;
    public int track_id;
    public int GameLaps;
    public float attack_time;
    public int CarCount;
    public int[] car_id;
    public float[] car_speed;
    public int[] car_grid;
}
