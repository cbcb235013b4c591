// Stand-in for Unity's rendering, animation, audio and particle components: they keep their state, draw nothing,
// and blank art (sprites, textures, clips, materials) stands in for the missing assets.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class Texture : Object
    {
    }

    public class RenderTexture : Texture
    {
    }

    public class AudioClip : Object
    {
        public float length => 1f;
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        public Color GetColor(string name) => colors.TryGetValue(name, out Color c) ? c : Color.white;
        public void SetColor(string name, Color value) => colors[name] = value;
        public void SetColor(int nameID, Color value) => colors[Shader.NameOf(nameID)] = value;
    }

    public class Renderer : Component
    {
        Material own;

        public bool enabled { get; set; } = true;

        public Material material
        {
            get => own ??= new Material { name = gameObject.name + " (Instance)" };
            set => own = value;
        }

        public Bounds bounds
        {
            get
            {
                Vector3 half = transform.lossyScale * 0.5f;
                Vector3 p = transform.position;
                return new Bounds(p - half, p + half);
            }
        }
    }

    public sealed class MeshRenderer : Renderer
    {
    }

    public sealed class SpriteRenderer : Renderer
    {
    }

    public sealed class LineRenderer : Renderer
    {
    }

    public sealed class Camera : Behaviour
    {
        const float Focal = 1662.77f; // half the screen height over tan(30°): a 60° vertical view

        public RenderTexture targetTexture { get; set; }

        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.objects)
                {
                    Camera c = go.tag == "MainCamera" ? go.GetComponent<Camera>() : null;
                    if (c != null && c.isActiveAndEnabled)
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float z = Math.Abs(local.z) < 1e-4f ? 1e-4f : local.z;
            return new Vector3(Screen.width / 2f + local.x / z * Focal, Screen.height / 2f + local.y / z * Focal, local.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 dir = new Vector3((position.x - Screen.width / 2f) / Focal, (position.y - Screen.height / 2f) / Focal, 1f);
            return new Ray(transform.position, transform.rotation * dir);
        }
    }

    public sealed class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    public sealed class Canvas : Behaviour
    {
    }

    public sealed class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly HashSet<string> triggers = new HashSet<string>();

        internal string state = "";

        public void Play(string stateName) => state = stateName;
        public void SetBool(string name, bool value) => bools[name] = value;
        public void SetTrigger(string name) => triggers.Add(name);
    }

    public sealed class AudioSource : Behaviour
    {
        internal bool playing;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }

        public bool isPlaying => playing;

        public void Play() => playing = true;
        public void PlayDelayed(float delay) => playing = true;
        public void Pause() => playing = false;
        public void Stop() => playing = false;
    }

    public enum ParticleSystemStopAction
    {
        None,
        Disable,
        Destroy,
        Callback
    }

    public sealed class ParticleSystem : Component
    {
        internal const float Duration = 1f;
        internal ParticleSystemStopAction stopAction;
        internal float playedAt = -1f;

        public MainModule main => new MainModule(this);

        public void Play() => playedAt = Time.time;

        internal override void EngineEnable() => Play();

        internal override void EngineFrame()
        {
            if (playedAt < 0f || Time.time + 1e-5f < playedAt + Duration)
            {
                return;
            }
            playedAt = -1f;
            switch (stopAction)
            {
                case ParticleSystemStopAction.Callback:
                    Engine.SendToObject(gameObject, "OnParticleSystemStopped", null);
                    break;
                case ParticleSystemStopAction.Disable:
                    gameObject.SetActive(false);
                    break;
                case ParticleSystemStopAction.Destroy:
                    Destroy(gameObject);
                    break;
            }
        }

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public ParticleSystemStopAction stopAction
            {
                get => system.stopAction;
                set => system.stopAction = value;
            }
        }
    }
}
