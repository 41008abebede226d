// A stand-in for Unity's Renderer, MeshRenderer, Material, Sprite, Camera, ParticleSystem,
// AudioSource and AudioClip: no rendering, particles or sound; the state is kept so that a host can
// show it.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private Material _material;
        private bool _ownMaterial;
        public Bounds bounds;

        // Reading the material after one was set gives this renderer its own copy, as in Unity.
        public Material material
        {
            get
            {
                if (!_ownMaterial && _material != null)
                {
                    _material = new Material(_material);
                    _ownMaterial = true;
                }
                return _material;
            }
            set
            {
                _material = value;
                _ownMaterial = false;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Material : Object
    {
        public Color color;
        public int renderQueue = 2000;

        public Material(Color pColor) { color = pColor; }
        public Material(Material pSource)
        {
            name = pSource.name;
            color = pSource.color;
            renderQueue = pSource.renderQueue;
        }
    }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class Camera : Component
    {
        public float fieldOfView = 60f;

        // The first active camera of the scene.
        public static Camera main => GameObject.all.Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.gameObject.activeInHierarchy);

        // Only z, the point's depth along the camera's forward, is worked out.
        public Vector3 WorldToViewportPoint(Vector3 pPosition) => new Vector3(0f, 0f, Vector3.Dot(pPosition - transform.position, transform.forward));
    }

    public class ParticleSystem : Component
    {
        private bool _playing;
        private float _playTime;
        private float _duration;

        public MainModule main => new MainModule(this);

        // Playing from Play until Stop, or until its duration has passed when it has one.
        public bool isPlaying => _playing && (_duration <= 0f || Time.time - _playTime < _duration);

        public void Play()
        {
            _playing = true;
            _playTime = Time.time;
        }

        public void Stop() => _playing = false;
        public void Clear() { }

        public struct MainModule
        {
            private readonly ParticleSystem _system;
            internal MainModule(ParticleSystem pSystem) { _system = pSystem; }
            public float duration { get => _system._duration; set => _system._duration = value; }
        }
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public float time;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool isPlaying { get; private set; }

        // The one-shots asked for, for the host to show.
        public readonly List<string> oneShots = new List<string>();

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip pClip, float pVolume) => oneShots.Add(pClip.name);
    }
}
