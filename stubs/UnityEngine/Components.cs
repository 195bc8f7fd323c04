// Stand-in for Unity's rendering/animation/audio components (Camera, Renderer, Animation, Animator, ParticleSystem, AudioSource...): plain components keeping the state the game sets.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (Object o in EngineLoop.FindLive(typeof(Camera), false)) if (((Camera)o).CompareTag("MainCamera") && ((Camera)o).enabled) return (Camera)o;
                return null;
            }
        }
        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; }
        public float fieldOfView { get; set; } = 60f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; }
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public RenderTexture targetTexture { get; set; }
        public Vector3 WorldToScreenPoint(Vector3 p) => new Vector3(p.x + Screen.width / 2f, p.y + Screen.height / 2f, p.z);
        public Vector3 ScreenToWorldPoint(Vector3 p) => new Vector3(p.x - Screen.width / 2f, p.y - Screen.height / 2f, p.z);
    }
}

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material m_Material;
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }
        // Unity hands out a per-renderer copy of the shared material.
        public Material material
        {
            get { if (m_Material == null && sharedMaterial != null) m_Material = new Material(sharedMaterial); return m_Material; }
            set { m_Material = value; }
        }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
    }
    public class MeshRenderer : Renderer { }
    public sealed class ParticleSystemRenderer : Renderer
    {
        public float lengthScale { get; set; } = 2f;
        public float velocityScale { get; set; }
    }

    public sealed class ParticleSystem : Component
    {
        float m_PlayedAt = -1f;
        public float startSize { get; set; } = 1f;
        public float duration { get; set; } = 5f;
        public bool loop { get; set; } = true;
        public void Play() { m_PlayedAt = Time.time; }
        public void Play(bool withChildren) { Play(); if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) if (p != this) p.Play(); }
        public void Stop() { m_PlayedAt = -1f; }
        public void Stop(bool withChildren) { Stop(); if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) p.Stop(); }
        public bool isPlaying => m_PlayedAt >= 0f && (loop || Time.time - m_PlayedAt < duration);
    }

    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; } = true;
    }

    public sealed class AnimationState
    {
        internal float m_StartTime = float.NaN;
        internal AnimationState(string name, AnimationClip clip) { this.name = name; this.clip = clip; }
        public string name { get; }
        public AnimationClip clip { get; }
        public float speed { get; set; } = 1f;
        public float weight { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public float length => clip != null ? clip.length : 0f;
        public bool enabled { get => !float.IsNaN(m_StartTime); set { if (!value) m_StartTime = float.NaN; else if (!enabled) m_StartTime = Time.time; } }
        public float time { get => enabled ? Math.Max(0f, Time.time - m_StartTime) * speed : 0f; set => m_StartTime = Time.time - (speed != 0f ? value / speed : 0f); }
        public float normalizedTime { get => length > 0f ? time / length : 1f; set => time = value * length; }
        internal bool Playing => enabled && (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever || Time.time < m_StartTime || time < length);
    }

    // Legacy animation player: clips are added by the game (missing art: a state asked by name gets an empty clip).
    public sealed class Animation : Behaviour, System.Collections.IEnumerable
    {
        readonly List<AnimationState> m_States = new List<AnimationState>();
        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public AnimationState this[string name] => State(name, true);
        AnimationState State(string name, bool create)
        {
            AnimationState s = m_States.Find(x => x.name == name);
            if (s == null && create) m_States.Add(s = new AnimationState(name, new AnimationClip { name = name }) { wrapMode = wrapMode });
            return s;
        }
        public void AddClip(AnimationClip c, string newName)
        {
            m_States.RemoveAll(x => x.name == newName);
            m_States.Add(new AnimationState(newName, c) { wrapMode = c != null && c.wrapMode != WrapMode.Default ? c.wrapMode : wrapMode });
        }
        public void RemoveClip(string name) { m_States.RemoveAll(x => x.name == name); }
        public int GetClipCount() => m_States.Count;
        public AnimationClip GetClip(string name) => State(name, false)?.clip;
        public bool Play() => clip != null ? Play(clip.name) : m_States.Count > 0 && Play(m_States[0].name);
        public bool Play(string animation) => Play(animation, PlayMode.StopSameLayer);
        public bool Play(string animation, PlayMode mode)
        {
            foreach (AnimationState s in m_States) s.enabled = false;
            State(animation, true).m_StartTime = Time.time;
            return true;
        }
        public void CrossFade(string animation, float fadeLength = 0.3f) => Play(animation);
        public AnimationState CrossFadeQueued(string animation, float fadeLength = 0.3f, QueueMode queue = QueueMode.CompleteOthers)
        {
            float start = Time.time;
            if (queue == QueueMode.CompleteOthers)
                foreach (AnimationState s in m_States)
                    if (s.Playing && s.name != animation && s.speed > 0f) start = Math.Max(start, s.m_StartTime + s.length / s.speed);
            AnimationState st = State(animation, true);
            st.m_StartTime = start;
            return st;
        }
        public AnimationState PlayQueued(string animation) => CrossFadeQueued(animation, 0f);
        public void Stop() { foreach (AnimationState s in m_States) s.enabled = false; }
        public void Stop(string name) { AnimationState s = State(name, false); if (s != null) s.enabled = false; }
        public void Rewind(string name) { AnimationState s = State(name, false); if (s != null && s.enabled) s.time = 0f; }
        public void Sample() { }
        public bool IsPlaying(string name) => State(name, false)?.Playing ?? false;
        public bool isPlaying => m_States.Exists(s => s.Playing);
        public System.Collections.IEnumerator GetEnumerator() => m_States.ToArray().GetEnumerator();
    }

    public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }
    public static class RenderSettings
    {
        public static Material skybox { get; set; }
        public static bool fog { get; set; }
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
        public static Color fogColor { get; set; }
        public static float fogDensity { get; set; }
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
        public static Color ambientLight { get; set; }
    }

    // Editor-only drawing: nothing is drawn here.
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }
    // Immediate-mode GUI: nothing is drawn; a button answers true on the OnGUI pass after the host pressed its label.
    public static class GUI
    {
        static string s_Pressed;
        public static bool Button(Rect position, string text)
        {
            if (text == null || text != s_Pressed) return false;
            s_Pressed = null;
            return true;
        }
        // For the host (not Unity API): the button of that label is pressed on the next OnGUI; Pressing until then.
        public static void Press(string label) { s_Pressed = label; }
        public static bool Pressing(string label) => label != null && s_Pressed == label;
    }

    public struct Plane
    {
        Vector3 m_Normal;
        float m_Distance;
        public Plane(Vector3 inNormal, Vector3 inPoint) { m_Normal = inNormal.normalized; m_Distance = -Vector3.Dot(m_Normal, inPoint); }
        public Vector3 normal { get => m_Normal; set => m_Normal = value; }
        public float distance { get => m_Distance; set => m_Distance = value; }
        public void SetNormalAndPosition(Vector3 inNormal, Vector3 inPoint) { m_Normal = inNormal.normalized; m_Distance = -Vector3.Dot(m_Normal, inPoint); }
        public float GetDistanceToPoint(Vector3 point) => Vector3.Dot(m_Normal, point) + m_Distance;
        public bool GetSide(Vector3 point) => GetDistanceToPoint(point) > 0f;
    }

    // Asset bundles are not built for this project: LoadFromFile finds none.
    public sealed class AssetBundle : Object
    {
        AssetBundle() { }
        public static AssetBundle LoadFromFile(string path)
        {
            Debug.LogWarning("AssetBundle.LoadFromFile: no asset bundle at " + path);
            return null;
        }
        public Object[] LoadAllAssets(Type type) => new Object[0];
        public void Unload(bool unloadAllLoadedObjects) { m_Destroyed = true; }
    }

    // Legacy networking: only the local address is asked.
    public struct NetworkPlayer
    {
        public string ipAddress => "127.0.0.1";
    }
    public static class Network
    {
        public static NetworkPlayer player => new NetworkPlayer();
    }
}
