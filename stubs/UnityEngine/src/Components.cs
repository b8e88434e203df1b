// Stand-in for the Unity engine (Camera, Renderer, Material, textures, audio, Animator, ParticleSystem, colliders, Physics, Canvas): plain working replacement, not Unity's code; nothing is rendered or simulated.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A simple perspective camera over the Screen size.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        /// <summary>The first enabled camera on an active object tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.s_objects)
                {
                    Camera c = go.tag == "MainCamera" && go.activeInHierarchy ? go.GetComponent<Camera>() : null;
                    if (c != null && c.enabled)
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        float TanHalf { get { return Mathf.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f); } }
        float Aspect { get { return (float)Screen.width / Screen.height; } }

        public Ray ScreenPointToRay(Vector3 p)
        {
            Vector3 dir = new Vector3((2 * p.x / Screen.width - 1) * TanHalf * Aspect, (2 * p.y / Screen.height - 1) * TanHalf, 1);
            return new Ray(transform.position, transform.rotation * dir);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float z = Mathf.Abs(l.z) < 1e-6f ? 1e-6f : l.z;
            return new Vector3((l.x / (z * TanHalf * Aspect) + 1) * Screen.width / 2, (l.y / (z * TanHalf) + 1) * Screen.height / 2, l.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 l = new Vector3((2 * p.x / Screen.width - 1) * TanHalf * Aspect * p.z, (2 * p.y / Screen.height - 1) * TanHalf * p.z, p.z);
            return transform.position + transform.rotation * l;
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();

        public Vector2 GetTextureOffset(string propertyName)
        {
            Vector2 v;
            return m_offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero;
        }

        public void SetTextureOffset(string propertyName, Vector2 offset)
        {
            m_offsets[propertyName] = offset;
        }
    }

    public class Renderer : Behaviour
    {
        public Material[] materials = new Material[0];

        public Material material
        {
            // Returns the shared first entry, so a change reaches every renderer holding that
            // material. Unity's getter first gives this renderer its own copy of the material.
            get { return materials.Length > 0 ? materials[0] : null; }
            set { materials = new Material[] { value }; }
        }
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        /// <summary>
        /// The format and mipChain arguments are ignored and no pixel storage is made, whereas
        /// Unity allocates the texture in the given format.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Reads nothing, unlike Unity, which copies that rectangle of the active render target
        /// into the texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        /// <summary>
        /// Does nothing here, while Unity uploads the changed pixels to the graphics card.
        /// </summary>
        public void Apply()
        {
        }
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    /// <summary>Plays nothing; isPlaying is true from Play until Stop.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        bool m_bPlaying;

        /// <summary>
        /// A clip never runs out here. In Unity, isPlaying turns false by itself once a non-looping
        /// clip has ended.
        /// </summary>
        public bool isPlaying { get { return m_bPlaying; } }
        public void Play() { m_bPlaying = true; }
        public void Stop() { m_bPlaying = false; }
    }

    /// <summary>Keeps the parameters it is given.</summary>
    public class Animator : Behaviour
    {
        HashSet<string> m_triggers = new HashSet<string>();
        Dictionary<string, int> m_ints = new Dictionary<string, int>();

        public void SetTrigger(string name) { m_triggers.Add(name); }
        public void ResetTrigger(string name) { m_triggers.Remove(name); }
        public void SetInteger(string name, int value) { m_ints[name] = value; }

        public int GetInteger(string name)
        {
            int v;
            return m_ints.TryGetValue(name, out v) ? v : 0;
        }
    }

    /// <summary>Alive for duration seconds after it is made or played, until stopped.</summary>
    public class ParticleSystem : Component
    {
        public float duration = 5;
        float m_fStart = Time.time;
        bool m_bStopped;

        public bool enableEmission { get; set; } = true;
        public bool isPlaying { get { return !m_bStopped && Time.time - m_fStart < duration; } }

        public void Play()
        {
            m_bStopped = false;
            m_fStart = Time.time;
        }

        public void Stop()
        {
            m_bStopped = true;
        }

        public bool IsAlive(bool withChildren = true)
        {
            if (isPlaying)
            {
                return true;
            }
            if (withChildren)
            {
                foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>())
                {
                    if (p != this && p.isPlaying)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    public class Collider : Behaviour
    {
    }

    /// <summary>No physics: SimpleMove moves the transform by the horizontal speed times deltaTime.</summary>
    public class CharacterController : Collider
    {
        Vector3 m_velocity;

        public Vector3 velocity { get { return m_velocity; } }

        public bool SimpleMove(Vector3 speed)
        {
            speed.y = 0;
            m_velocity = speed;
            transform.position += speed * Time.deltaTime;
            // Always reports grounded and applies no gravity. Unity's SimpleMove adds gravity and
            // returns whether the controller is grounded after the move.
            return true;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    public class Collision
    {
        public Collider collider;
        public ContactPoint[] contacts = new ContactPoint[0];
    }

    /// <summary>No physics: a raycast finds nothing.</summary>
    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            return false;
        }
    }

    public class Canvas : Behaviour
    {
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }
}
