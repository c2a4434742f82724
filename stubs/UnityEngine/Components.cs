// Stand-in for Unity's built-in components: Camera, Physics and colliders, renderers and materials,
// AudioSource with its clips, and Animator with its clips and events.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

// A pinhole at the camera's world position looking along +z; focal length Screen.height pixels.
public class Camera : Behaviour
{
    public static Camera main =>
        Player.Live<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.activeInHierarchy && c.tag == "MainCamera");

    /// <summary>
    /// The camera's rotation and field of view play no part here, unlike Unity's projection.
    /// </summary>
    public Vector3 WorldToScreenPoint(Vector3 position)
    {
        Vector3 r = position - transform.position;
        float depth = Math.Abs(r.z) < 1e-6f ? 1e-6f : r.z, focal = Screen.height;
        return new Vector3(Screen.width / 2f + focal * r.x / depth, Screen.height / 2f + focal * r.y / depth, r.z);
    }

    public Vector3 ScreenToViewportPoint(Vector3 position) =>
        new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);

    public Vector3 ViewportToWorldPoint(Vector3 position)
    {
        float focal = Screen.height;
        float sx = position.x * Screen.width - Screen.width / 2f, sy = position.y * Screen.height - Screen.height / 2f;
        return transform.position + new Vector3(sx * position.z / focal, sy * position.z / focal, position.z);
    }

    public Ray ScreenPointToRay(Vector3 position)
    {
        float focal = Screen.height;
        var direction = new Vector3((position.x - Screen.width / 2f) / focal, (position.y - Screen.height / 2f) / focal, 1f);
        return new Ray(transform.position, direction);
    }
}

public static class Physics
{
    // Hits the nearest enabled BoxCollider on an active object: center/size around its world position.
    public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
    {
        hitInfo = default(RaycastHit);
        float best = float.PositiveInfinity;
        foreach (BoxCollider box in Player.Live<BoxCollider>())
        {
            if (!box.enabled || !box.gameObject.activeInHierarchy)
            {
                continue;
            }
            // Ignores the transform's rotation and scale, which Unity applies to the box.
            Vector3 middle = box.transform.position + box.center, half = box.size * 0.5f;
            if (Enter(ray, middle - half, middle + half, out float distance) && distance <= maxDistance && distance < best)
            {
                best = distance;
                hitInfo = new RaycastHit { collider = box, distance = distance, point = ray.GetPoint(distance) };
            }
        }
        return hitInfo.collider != null;
    }

    private static bool Enter(Ray ray, Vector3 min, Vector3 max, out float distance)
    {
        // near starts at 0, so a ray starting inside a box hits it at distance 0; Unity's Raycast
        // misses colliders that contain the origin.
        float near = 0f, far = float.PositiveInfinity;
        bool Axis(float o, float d, float lo, float hi)
        {
            if (Math.Abs(d) < 1e-9f)
            {
                return o >= lo && o <= hi;
            }
            near = Math.Max(near, Math.Min((lo - o) / d, (hi - o) / d));
            far = Math.Min(far, Math.Max((lo - o) / d, (hi - o) / d));
            return near <= far;
        }
        bool hit = Axis(ray.origin.x, ray.direction.x, min.x, max.x) && Axis(ray.origin.y, ray.direction.y, min.y, max.y)
            && Axis(ray.origin.z, ray.direction.z, min.z, max.z);
        distance = near;
        return hit;
    }
}

public class Collider : Component
{
    [field: SerializeField]
    public bool enabled { get; set; } = true;
}

public class BoxCollider : Collider
{
    public Vector3 center;
    public Vector3 size = Vector3.one;
}

public class Renderer : Component
{
    [SerializeField]
    private Material[] shared = new Material[0];
    private bool instanced;

    public int sortingOrder;

    [field: SerializeField]
    public bool enabled { get; set; } = true;

    public Material[] sharedMaterials
    {
        get { return (Material[])shared.Clone(); }
        set { shared = value == null ? new Material[0] : (Material[])value.Clone(); }
    }

    // The first read gives this renderer its own copies, which then replace the shared ones.
    public Material[] materials
    {
        get
        {
            if (!instanced)
            {
                shared = shared.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
                instanced = true;
            }
            return (Material[])shared.Clone();
        }
        set
        {
            sharedMaterials = value;
            instanced = true;
        }
    }
}

public class MeshRenderer : Renderer
{
}

public class MeshFilter : Component
{
    public Mesh sharedMesh;
}

public class Mesh : Object
{
    private Vector3[] points = new Vector3[0];

    public Vector3[] vertices
    {
        get { return (Vector3[])points.Clone(); }
        set { points = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
    }

    public void SetVertices(List<Vector3> inVertices) => points = inVertices.ToArray();
}

public class Material : Object
{
    public Shader shader;
    public Color color = Color.white;

    public Material(Shader shader)
    {
        this.shader = shader;
        name = shader == null ? "" : shader.name;
    }

    public Material(Material source)
    {
        shader = source.shader;
        color = source.color;
        name = source.name;
    }
}

public class Shader : Object
{
    private static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();

    public static Shader Find(string name)
    {
        // Any name yields a shader here; Unity's Shader.Find returns null for an unknown one.
        if (!known.TryGetValue(name, out Shader shader))
        {
            known[name] = shader = new Shader { name = name };
        }
        return shader;
    }
}

public class AudioClip : Object
{
    public float length { get; private set; }

    public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
        new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };

    // Length from the RIFF header: data bytes / (channels * bytes per sample * rate).
    internal static AudioClip FromWav(byte[] data, string name)
    {
        int channels = 1, rate = 0, bits = 16;
        long dataBytes = 0;
        for (int p = 12; p + 8 <= data.Length;)
        {
            string id = System.Text.Encoding.ASCII.GetString(data, p, 4);
            long size = BitConverter.ToUInt32(data, p + 4);
            if (id == "fmt " && p + 24 <= data.Length)
            {
                channels = BitConverter.ToInt16(data, p + 10);
                rate = BitConverter.ToInt32(data, p + 12);
                bits = BitConverter.ToInt16(data, p + 22);
            }
            else if (id == "data")
            {
                dataBytes = size;
                break;
            }
            p += (int)(8 + size + (size & 1));
        }
        double perSecond = Math.Max(1, channels) * Math.Max(1, bits / 8) * (double)rate;
        return new AudioClip { name = name, length = rate > 0 ? (float)(dataBytes / perSecond) : 0f };
    }
}

// isPlaying holds from Play until the clip's length has passed in simulated time, unless looping or paused.
public class AudioSource : Behaviour
{
    public AudioClip clip;
    public float volume = 1f;
    public bool loop;
    public bool playOnAwake = true;

    private bool playing;
    private bool paused;
    private double startedAt;

    public bool isPlaying =>
        playing && !paused && clip != null && (loop || Player.now + 1e-6 < startedAt + clip.length);

    public void Play()
    {
        if (!Audible() || clip == null)
        {
            return;
        }
        Console.WriteLine("Sound " + gameObject.name + ": " + clip.name);
        playing = true;
        paused = false;
        startedAt = Player.now;
    }

    public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f)
    {
        if (oneShot != null && Audible())
        {
            Console.WriteLine("Sound " + gameObject.name + ": " + oneShot.name);
        }
    }

    public void Pause() => paused = playing;

    public void Stop()
    {
        playing = false;
        paused = false;
    }

    private bool Audible()
    {
        if (enabled && gameObject.activeInHierarchy)
        {
            return true;
        }
        Debug.LogWarning("Can not play a disabled audio source");
        return false;
    }

    private void OnEnable()
    {
        if (playOnAwake && clip != null)
        {
            Play();
        }
    }

    private void OnDisable() => Stop();
}

// The host gives each Animator its clips; the first plays by default and loops while enabled.
public class Animator : Behaviour
{
    public List<AnimationClip> clips = new List<AnimationClip>();

    private AnimationClip chosen;
    private float time;
    private int plays;

    private AnimationClip Current => chosen ?? clips.FirstOrDefault();

    public void Play(string stateName)
    {
        AnimationClip clip = clips.FirstOrDefault(c => c != null && c.name == stateName);
        if (clip == null)
        {
            Debug.LogWarning("Animator.Play: state '" + stateName + "' could not be found");
            return;
        }
        chosen = clip;
        time = 0f;
        plays++;
    }

    /// <summary>
    /// layerIndex is ignored; Unity's AnimatorStateInfo also has normalizedTime, loop and hash
    /// fields that this struct lacks.
    /// </summary>
    public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { length = Current?.length ?? 0f };

    public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) =>
        Current == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { clip = Current } };

    // Events whose time is passed are sent with SendMessage; the clip plays once and holds its end.
    private void Update()
    {
        AnimationClip clip = Current;
        if (clip == null || time >= clip.length)
        {
            return;
        }
        float from = time;
        time += Time.deltaTime;
        int play = plays;
        foreach (AnimationEvent e in clip.events)
        {
            if (e.time >= from && (e.time < time || time >= clip.length))
            {
                // Always passes stringParameter; Unity picks the float, int, string or object
                // parameter to match the receiving function.
                gameObject.SendMessage(e.functionName, e.stringParameter);
                if (play != plays || destroyed)
                {
                    return;
                }
            }
        }
    }
}

public class AnimationClip : Object
{
    public float length;
    public AnimationEvent[] events = new AnimationEvent[0];
}

public class AnimationEvent
{
    public float time;
    public string functionName;
    public string stringParameter;
}

public struct AnimatorStateInfo
{
    public float length;
}

public struct AnimatorClipInfo
{
    public AnimationClip clip;
}
