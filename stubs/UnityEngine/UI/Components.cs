// Stand-in for the game engine's Animator, AudioSource, Renderer, ParticleSystem, Rigidbody and
// collider components: they keep the state the game sets (parameters, triggers, state names, clips,
// velocities); nothing is animated, played, simulated or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<int, object> _parameters = new Dictionary<int, object>();
        private readonly HashSet<int> _triggers = new HashSet<int>();

        [field: SerializeField] public float speed { get; set; } = 1f;

        /// <summary>CRC-32 of the name, the engine's parameter and state hash.</summary>
        public static int StringToHash(string name)
        {
            return unchecked((int)Texture2D.Crc32(System.Text.Encoding.UTF8.GetBytes(name ?? string.Empty)));
        }

        /// <summary>No state machine runs here: playing a state changes nothing.</summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
        }

        public void SetTrigger(string name)
        {
            SetTrigger(StringToHash(name));
        }

        public void SetTrigger(int id)
        {
            _triggers.Add(id);
        }

        public void SetBool(string name, bool value)
        {
            _parameters[StringToHash(name)] = value;
        }
    }

    public class AudioSource : Behaviour
    {
        [field: SerializeField] public AudioClip clip { get; set; }
        [field: SerializeField] public float volume { get; set; } = 1f;
        [field: SerializeField] public bool loop { get; set; }
        [field: SerializeField] public float pitch { get; set; } = 1f;

        /// <summary>No audio device: nothing is heard.</summary>
        public void Play()
        {
        }

        public void PlayOneShot(AudioClip clip)
        {
        }
    }

    public class Renderer : Component
    {
        [field: SerializeField] public bool enabled { get; set; } = true;
        [field: SerializeField] public Material material { get; set; }
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class ParticleSystem : Component
    {
        [SerializeField] private bool _emissionEnabled = true;

        public struct EmissionModule
        {
            private readonly ParticleSystem _system;

            internal EmissionModule(ParticleSystem system)
            {
                _system = system;
            }

            public bool enabled
            {
                get { return _system._emissionEnabled; }
                set { _system._emissionEnabled = value; }
            }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 angularVelocity { get; set; }
        [field: SerializeField] public float angularDrag { get; set; } = 0.05f;
        [field: SerializeField] public float maxAngularVelocity { get; set; } = 7f;

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        /// <summary>
        /// Adds torque given in the body's own axes; only the change in angular velocity is kept,
        /// as no physics step runs here.
        /// </summary>
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            Vector3 worldTorque = rotation * torque;
            Vector3 result = angularVelocity + worldTorque;
            angularVelocity = result.magnitude > maxAngularVelocity ? result.normalized * maxAngularVelocity : result;
        }
    }

    public class Collider : Component
    {
        [field: SerializeField] public bool enabled { get; set; } = true;

        /// <summary>A point at the object's position; shaped colliders are not modelled.</summary>
        public Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }

    public class Collider2D : Behaviour
    {
        [field: SerializeField] public Vector2 offset { get; set; }

        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position + (Vector3)offset, Vector3.zero); }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        [field: SerializeField] public Vector2 size { get; set; } = Vector2.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                return new Bounds(transform.TransformPoint(offset), new Vector3(size.x * Mathf.Abs(scale.x), size.y * Mathf.Abs(scale.y), 0f));
            }
        }
    }
}
