// Stand-in for the Unity engine, which is not rebuilt: only what Drill Mod calls, and what the
// host needs to set Time.deltaTime and step the coroutines once a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    public class Object
    {
        public string name;
    }

    public class ScriptableObject : Object { }

    public class MonoBehaviour : Object
    {
        static readonly List<IEnumerator> running = new();

        // The first step runs at once, the next ones once a frame.
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext()) running.Add(routine);
        }

        public static void StepCoroutines()
        {
            foreach (var routine in running.ToArray())
                if (!routine.MoveNext()) running.Remove(routine);
        }
    }

    // The bundle is JSON here: a list of assets, each with its path, its type's name and its fields.
    // As in Unity, the assets are read from the stream when first loaded, so it must stay open.
    public class AssetBundle
    {
        static readonly JsonSerializerOptions options = new() { IncludeFields = true, Converters = { new JsonStringEnumConverter() } };
        Stream stream;
        JsonElement[] loaded;
        JsonElement[] assets => loaded ??= JsonSerializer.Deserialize<JsonElement[]>(stream);

        public static AssetBundle LoadFromStream(Stream stream) => new() { stream = stream };

        public T[] LoadAllAssets<T>() where T : Object =>
            assets.Where(a => a.GetProperty("type").GetString() == typeof(T).Name).Select(Create<T>).ToArray();

        public T LoadAsset<T>(string name) where T : Object =>
            Create<T>(assets.First(a => a.GetProperty("path").GetString() == name));

        static T Create<T>(JsonElement asset) => asset.GetProperty("fields").Deserialize<T>(options);
    }

    public class AudioClip : Object { }

    public class AudioSource
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Transform
    {
        public Vector3 localPosition;
        public Vector3 localEulerAngles;

        public void Rotate(Vector3 axis, float angle) =>
            localEulerAngles = new Vector3(localEulerAngles.x + axis.x * angle, localEulerAngles.y + axis.y * angle, localEulerAngles.z + axis.z * angle);
    }

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Math.Clamp(t, 0f, 1f);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }
}
