using UnityEngine;
using System;

[System.Serializable]
public class GameControl : MonoBehaviour
{
    public enum GameStates { race, pause }
    public GameStates GameState;
    public float volume_sfx = 1;
    /// <summary>
    /// One entry per surface number that Car.UpdateWheel gives: 0 unknown, then EnumSurf.
    /// </summary>
    public Surface[] Surf;
    public Track mytrack;
}
