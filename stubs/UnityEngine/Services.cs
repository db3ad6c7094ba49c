// Stand-in for the Unity engine, which is not rebuilt here: sound, particles, rendering, time,
// screen, settings, the platform's sign-in and leaderboard service, and the web request.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear }

    public class AudioClip { }

    public class AudioSource : Component
    {
        public AudioRolloffMode rolloffMode;
        public float maxDistance, volume = 1, pitch = 1;
        public bool loop, playOnAwake = true, isPlaying;
        public AudioClip clip;
        public void Play() => isPlaying = true;
        public void Pause() => isPlaying = false;
    }

    public class ParticleSystem : Component
    {
        public bool enableEmission = true, isPlaying;
        public void Play(bool withChildren) => isPlaying = true;
        public void Stop(bool withChildren) => isPlaying = false;
    }

    public class Texture { }

    public class Material
    {
        public Texture mainTexture;
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public void SetTextureOffset(string propertyName, Vector2 offset) => offsets[propertyName] = offset;
        public Vector2 GetTextureOffset(string propertyName) => offsets.TryGetValue(propertyName, out var o) ? o : default;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();
    }

    public class MeshRenderer : Renderer { }

    public static class Time
    {
        /// <summary>
        /// Time.deltaTime stays 0.02 here unless code sets it, unlike Unity, which updates it every
        /// frame with the real frame time.
        /// </summary>
        public static float deltaTime = 0.02f, fixedDeltaTime = 0.02f;
    }

    public static class SleepTimeout { public const int NeverSleep = -1; }

    public static class Screen
    {
        public static int width = 1280, height = 720, sleepTimeout;
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Application
    {
        public static int loadedLevel;
        /// <summary>
        /// This stub only records the index and loads no scene, unlike Unity, which replaces the
        /// running scene.
        /// </summary>
        public static void LoadLevel(int index) => loadedLevel = index;
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in memory for this run, unlike Unity, whose PlayerPrefs persist between
        /// sessions.
        /// </summary>
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public static void SetInt(string key, int value) => ints[key] = value;
        public static int GetInt(string key) => ints.TryGetValue(key, out var v) ? v : 0;
    }

    // Stand-in for the platform's sign-in and leaderboard service, which is not rebuilt: a player is
    // signed in only when whoever plays the platform sets accountSignedIn.
    public static class Social
    {
        public static bool accountSignedIn;
        public static int leaderboardShown, achievementsShown;
        public static readonly LocalUser localUser = new LocalUser();
        public static void ShowLeaderboardUI() => leaderboardShown++;
        public static void ShowAchievementsUI() => achievementsShown++;

        public class LocalUser
        {
            public void Authenticate(Action<bool> callback) => callback(accountSignedIn);
        }
    }

    // Sends nothing (there is no network here): each address is kept in sent.
    public class WWW
    {
        public static readonly List<string> sent = new List<string>();
        public readonly string url;
        public WWW(string url) { this.url = url; sent.Add(url); }
    }
}
