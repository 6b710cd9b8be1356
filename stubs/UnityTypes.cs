// Stand-in for the rest of the Unity engine that the game uses: maths, physics, input, camera, audio and rendering
// (state only: no device, no renderer).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public record struct Vector2(float x, float y);

/// <summary>
/// Equality here is exact on each component, unlike Unity, whose == on Vector3 counts vectors that
/// are very close as equal.
/// </summary>
public record struct Vector3(float x, float y, float z) {
    public static Vector3 zero => new(0, 0, 0);
    public static Vector3 up => new(0, 1, 0);
    public static Vector3 forward => new(0, 0, 1);
    /// <summary>
    /// Any index other than 0 or 1 gives z in this stub, unlike Unity, which throws for an index
    /// outside 0 to 2.
    /// </summary>
    public float this[int i] => i == 0 ? x : i == 1 ? y : z;
    public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
    /// <summary>
    /// A zero vector gives NaN components here, unlike Unity, which returns the zero vector.
    /// </summary>
    public Vector3 normalized => this / magnitude;
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator *(float d, Vector3 a) => a * d;
    public static Vector3 operator /(Vector3 a, float d) => new(a.x / d, a.y / d, a.z / d);
    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
}

public record struct Quaternion(float x, float y, float z, float w) {
    public static Quaternion identity => new(0, 0, 0, 1);

    /// Rotates z degrees around the z axis, then x around x, then y around y, as Unity does.
    public static Quaternion Euler(float x, float y, float z) => Axis(new(0, 1, 0), y) * Axis(new(1, 0, 0), x) * Axis(new(0, 0, 1), z);

    static Quaternion Axis(Vector3 axis, float degrees) {
        float half = degrees * Mathf.Deg2Rad / 2, sin = MathF.Sin(half);
        return new(axis.x * sin, axis.y * sin, axis.z * sin, MathF.Cos(half));
    }

    public static Quaternion Inverse(Quaternion q) => new(-q.x, -q.y, -q.z, q.w);

    public static Quaternion operator *(Quaternion a, Quaternion b) => new(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
        a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

    public static Vector3 operator *(Quaternion q, Vector3 v) {
        Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
        return new(r.x, r.y, r.z);
    }
}

public static class Mathf {
    public const float PI = MathF.PI, Deg2Rad = PI / 180;
    public static float Abs(float f) => MathF.Abs(f);
    public static float Pow(float f, float p) => MathF.Pow(f, p);
    public static float Round(float f) => MathF.Round(f);
    public static int RoundToInt(float f) => (int)MathF.Round(f);
    public static float Clamp(float value, float min, float max) => MathF.Max(min, MathF.Min(max, value));
    public static float Sin(float f) => MathF.Sin(f);
    public static float Cos(float f) => MathF.Cos(f);
}

public static class Random {
    static readonly System.Random random = new();
    /// <summary>
    /// Never returns 1 here, unlike Unity, whose Random.value includes both 0 and 1.
    /// </summary>
    public static float value => (float)random.NextDouble();
    public static float Range(float min, float max) => min + value * (max - min);
    public static int Range(int min, int max) => random.Next(min, max);
}

public record struct Color(float r, float g, float b, float a = 1) {
    public static Color red => new(1, 0, 0);
    public static Color white => new(1, 1, 1);
    public static Color yellow => new(1, 0.92f, 0.016f);
    /// <summary>
    /// Gives a colour name or three bare numbers, unlike Unity, which prints all four components in
    /// an RGBA format.
    /// </summary>
    public override string ToString() => this == red ? "red" : this == white ? "white" : this == yellow ? "yellow" : $"{r} {g} {b}";
}

public record struct Rect(float x, float y, float width, float height);

public enum Space { World, Self }

public record struct Ray(Vector3 origin, Vector3 direction);

public record struct Bounds(Vector3 center, Vector3 size) {
    public bool IntersectRay(Ray ray, out float distance) {
        float near = 0, far = float.MaxValue;
        for (int i = 0; i < 3; i++) {
            float o = ray.origin[i], d = ray.direction[i], min = center[i] - size[i] / 2, max = center[i] + size[i] / 2;
            if (MathF.Abs(d) < 1e-6f) {
                if (o < min || o > max) far = -1;
                continue;
            }
            near = MathF.Max(near, MathF.Min((min - o) / d, (max - o) / d));
            far = MathF.Min(far, MathF.Max((min - o) / d, (max - o) / d));
        }
        distance = near;
        return near <= far;
    }
}

public struct RaycastHit {
    public Collider collider;
    public Transform transform => collider.transform;
}

public static class Physics {
    /// The nearest active collider whose bounds the ray crosses.
    public static bool Raycast(Ray ray, out RaycastHit hit) {
        hit = default;
        float nearest = float.MaxValue;
        // Each collider counts as an unrotated box of its size at its position, unlike Unity,
        // which tests a collider's own shape and rotation, such as a mesh.
        foreach (Collider c in Engine.Live<Collider>()) {
            if (c.bounds.IntersectRay(ray, out float distance) && distance < nearest) {
                nearest = distance;
                hit.collider = c;
            }
        }
        return hit.collider != null;
    }
}

/// Moved by the frame loop: velocity += force / mass × dt, position += velocity × dt.
public class Rigidbody : Component {
    public float mass = 1;
    public Vector3 velocity, angularVelocity;
    public bool isKinematic;
    Vector3 force;

    public void AddForce(Vector3 f) => force += f;

    /// <summary>
    /// There is no gravity or drag here and angularVelocity is never applied, unlike Unity, where a
    /// Rigidbody uses gravity by default.
    /// </summary>
    internal void Step(float dt) {
        if (!isKinematic) {
            velocity += force / mass * dt;
            transform.position += velocity * dt;
        }
        force = Vector3.zero;
    }
}

public class Collider : Component {
    public bool isTrigger;
    public Vector3 size = new(1, 1, 1);
    public Bounds bounds => new(transform.position, size);
}

/// isGrounded is set by the host: true until it says otherwise.
public class WheelCollider : Collider {
    public float steerAngle, brakeTorque;
    public bool isGrounded = true;
}

public class MeshCollider : Collider {
    public Mesh sharedMesh;
}

public class Collision { }

public class Camera : Behaviour {
    public float fieldOfView = 60;
    public static Camera main => Engine.Live<Camera>().FirstOrDefault(c => c.tag == "MainCamera");
    float Focal => Screen.height / 2f / MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2);

    public Ray ScreenPointToRay(Vector3 p) => new(transform.position,
        (transform.rotation * new Vector3((p.x - Screen.width / 2f) / Focal, (p.y - Screen.height / 2f) / Focal, 1)).normalized);

    public Vector3 WorldToScreenPoint(Vector3 position) {
        Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
        return new(Screen.width / 2f + v.x / v.z * Focal, Screen.height / 2f + v.y / v.z * Focal, v.z);
    }
}

public static class Screen {
    /// <summary>
    /// These stay at the values set here until the host changes them, unlike Unity, where they are
    /// read-only and report the real display.
    /// </summary>
    public static int width = 1280, height = 720, sleepTimeout;
}

public static class SleepTimeout {
    public const int NeverSleep = -1;
}

public static class SystemInfo {
    public static bool supportsAccelerometer;
}

/// Set by the host.
public static class Input {
    public static Vector3 acceleration, mousePosition;
    public static bool mouseButtonDown;
    public static readonly Dictionary<string, float> axes = new();
    public static Touch[] touches = new Touch[0];
    public static int touchCount => touches.Length;
    public static Touch GetTouch(int index) => touches[index];
    /// <summary>
    /// An axis that was never set gives 0 here, unlike Unity, which throws for an axis that is not
    /// set up.
    /// </summary>
    public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);
    /// <summary>
    /// Ignores which button is asked for and stays true until the host clears the flag, unlike
    /// Unity, which checks that button for the one frame it goes down.
    /// </summary>
    public static bool GetMouseButtonDown(int button) => mouseButtonDown;
}

public struct Touch {
    public TouchPhase phase;
}

public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

public class AudioClip : Object { }

/// No sound device: keeps its state and prints the name of each clip that starts.
public class AudioSource : Behaviour {
    public AudioClip clip;
    public bool loop, mute, isPlaying;
    public float volume = 1, pitch = 1;
    bool paused;

    public void Play() {
        isPlaying = true;
        paused = false;
        Console.WriteLine("♪ " + clip?.name);
    }

    public void Pause() {
        paused = isPlaying;
        isPlaying = false;
    }

    public void UnPause() {
        isPlaying |= paused;
        paused = false;
    }

    public void Stop() => isPlaying = paused = false;
    public void PlayOneShot(AudioClip c) => Console.WriteLine("♪ " + c?.name);
}

public class Animation : Behaviour {
    public string clip;
    public bool isPlaying;

    public void Play() => isPlaying = true;

    public void Play(string animation) {
        clip = animation;
        isPlaying = true;
    }

    public void Stop() => isPlaying = false;
}

public class Material : Object { }

public class Renderer : Behaviour {
    public Material[] materials = { null };
    public Material material { get => materials[0]; set => materials[0] = value; }
}

public class MeshRenderer : Renderer { }

public class Mesh : Object {
    public Vector3[] vertices;
    public int[] triangles;
}

public class MeshFilter : Component {
    public Mesh mesh;
}

public enum TextureFormat { RGB24 }

/// No renderer: a screenshot read into it is a blank image, its bytes the blank pixels.
public class Texture2D : Object {
    public readonly int width, height;

    public Texture2D(int width, int height, TextureFormat textureFormat = TextureFormat.RGB24, bool mipChain = true) {
        this.width = width;
        this.height = height;
    }

    public void ReadPixels(Rect source, int destX, int destY) { }
    public void Apply() { }
    public byte[] EncodeToPNG() => new byte[width * height * 3];
}

public class Sprite : Object {
    public Texture2D texture;
    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => new() { texture = texture };
}

/// No network: the download is done at once, its texture a blank placeholder.
public class WWW : IDisposable {
    public readonly string url;
    public readonly Texture2D texture = new(128, 128);
    public WWW(string url) { this.url = url; }
    public void Dispose() { }
}

public class WWWForm {
    public readonly Dictionary<string, object> fields = new();
    /// <summary>
    /// A repeated field name overwrites the earlier value here, unlike Unity, which keeps and sends
    /// both.
    /// </summary>
    public void AddField(string fieldName, string value) => fields[fieldName] = value;
    public void AddBinaryData(string fieldName, byte[] contents, string fileName) => fields[fieldName] = contents;
}
