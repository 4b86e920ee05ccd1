// Stand-in for what Unity draws, plays and sounds: cameras, renderers, materials, textures, meshes, render settings,
// animations, audio and GUITexture. Nothing is drawn or heard; each keeps only its state.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public float farClipPlane = 1000;

        /// <summary>The enabled camera tagged MainCamera.</summary>
        public static Camera main { get { return Scene.All<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera"); } }

        public Ray ViewportPointToRay(Vector3 p)
        {
            float tan = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2), aspect = (float)Screen.width / Screen.height;
            return new Ray(transform.position, transform.rotation * new Vector3((2 * p.x - 1) * tan * aspect, (2 * p.y - 1) * tan, 1));
        }

        public Ray ScreenPointToRay(Vector3 p) { return ViewportPointToRay(new Vector3(p.x / Screen.width, p.y / Screen.height, 0)); }
    }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        public int width, height, anisoLevel;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        /// <summary>Lays the textures out in a square grid and returns each one's rectangle, 0 to 1.</summary>
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize)
        {
            // Padding and maximumAtlasSize are ignored and this texture's size is left alone;
            // Unity packs the images by their sizes into this texture and resizes it.
            int side = Math.Max(1, (int)Math.Ceiling(Math.Sqrt(textures.Length)));
            float cell = 1f / side;
            return textures.Select((t, i) => new Rect(i % side * cell, i / side * cell, cell, cell)).ToArray();
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        public Material(string name) { this.name = name; }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
        public Texture GetTexture(string propertyName) { Texture t; return textures.TryGetValue(propertyName, out t) ? t : null; }
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector2[] uv = new Vector2[0];
        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; }
    }

    /// <summary>Each filter gets a mesh of its own the first time it is asked.</summary>
    public class MeshFilter : Component
    {
        [NonSerialized] Mesh own;
        public Mesh mesh { get { return own ?? (own = new Mesh()); } set { own = value; } }
    }

    public static class RenderSettings
    {
        public static Material skybox;
        public static float fogEndDistance = 300;
    }

    public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

    public class AnimationClip : Object
    {
        public float length = 1;
        public AnimationClip(string name) { this.name = name; }
        /// <summary>
        /// Empty here, so nothing is posed; Unity sets the object's animated properties to the
        /// clip's values at that time.
        /// </summary>
        public void SampleAnimation(GameObject go, float time) { }
    }

    public class AnimationState
    {
        public string name;
        public AnimationClip clip;
        public WrapMode wrapMode;
    }

    /// <summary>Plays clips by name; a clip that doesn't loop stops after its length.</summary>
    public class Animation : Behaviour
    {
        public AnimationClip clip;
        public AnimationClip[] clips = new AnimationClip[0];
        public WrapMode wrapMode;
        [NonSerialized] Dictionary<string, AnimationState> states;
        [NonSerialized] AnimationState playing;
        [NonSerialized] float playedAt;

        public AnimationState this[string name]
        {
            get
            {
                if (states == null) states = new Dictionary<string, AnimationState>();
                AnimationState s;
                if (!states.TryGetValue(name, out s))
                {
                    AnimationClip c = clips.FirstOrDefault(x => x.name == name);
                    if (c == null) return null;
                    states[name] = s = new AnimationState { name = name, clip = c };
                }
                return s;
            }
        }

        public bool Play() { return clip != null && Play(clip.name); }
        public bool Play(string name)
        {
            AnimationState s = this[name];
            if (s == null) return false;
            playing = s;
            playedAt = Time.time;
            return true;
        }
        public void Stop() { playing = null; }
        public void Stop(string name) { if (IsPlaying(name)) playing = null; }
        public bool isPlaying
        {
            get
            {
                if (playing == null) return false;
                WrapMode mode = playing.wrapMode != WrapMode.Default ? playing.wrapMode : wrapMode;
                return mode == WrapMode.Loop || Time.time - playedAt < playing.clip.length;
            }
        }
        public bool IsPlaying(string name) { return isPlaying && playing.name == name; }
    }

    public class AudioClip : Object
    {
        public float length = 0.5f;
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    /// <summary>Plays for the clip's length.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        [NonSerialized] float startedAt = float.NegativeInfinity;
        public void Play() { startedAt = Time.time; }
        public void Stop() { startedAt = float.NegativeInfinity; }
        public bool isPlaying { get { return clip != null && Time.time - startedAt < clip.length; } }
    }

    public class GUITexture : Behaviour
    {
        public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        /// <summary>The rectangle on screen, in pixels from the bottom left.</summary>
        public Rect pixelInset;
        public bool HitTest(Vector3 screenPosition) { return pixelInset.Contains(screenPosition); }
    }
}

/// <summary>Stand-in for the grayscale image effect: only whether it is on.</summary>
public class GrayscaleEffect : UnityEngine.Behaviour { }
