// Stand-in for the Unity engine: renderers without output (sprites, masks, tilemaps, sorting
// groups, 2D shadow casters), the Animator's parameters, and audio that prints each play.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Behaviour
    {
        [SerializeField] private Material m_material;
        [SerializeField] private int m_sortingOrder;

        public Material material { get => m_material; set => m_material = value; }
        public int sortingOrder { get => m_sortingOrder; set => m_sortingOrder = value; }
        /// <summary>
        /// This stub always returns a zero-size box at the object's position, whereas Unity's
        /// bounds enclose the renderer's drawn geometry in world space.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_sprite;
        [SerializeField] private Color m_color = Color.white;
        [SerializeField] private bool m_flipX;
        [SerializeField] private bool m_flipY;

        public Sprite sprite { get => m_sprite; set => m_sprite = value; }
        public Color color { get => m_color; set => m_color = value; }
        public bool flipX { get => m_flipX; set => m_flipX = value; }
        public bool flipY { get => m_flipY; set => m_flipY = value; }

        /// <summary>The sprite's size in units (pixels over pixelsPerUnit) times the scale.</summary>
        public override Bounds bounds
        {
            get
            {
                if (m_sprite == null)
                    return new Bounds(transform.position, Vector3.zero);
                var scale = transform.lossyScale;
                var size = m_sprite.bounds.size;
                // The box is centred on the position and ignores rotation and the sprite's pivot,
                // unlike Unity, whose box follows the sprite's actual world-space extent.
                return new Bounds(transform.position, new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), 0));
            }
        }
    }

    public class SpriteMask : Renderer
    {
        [SerializeField] private Sprite m_sprite;
        public Sprite sprite { get => m_sprite; set => m_sprite = value; }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> m_bools = new Dictionary<string, bool>();
        private readonly HashSet<string> m_triggers = new HashSet<string>();

        /// <summary>
        /// Here an unknown name just becomes a new parameter, whereas Unity's Animator sets only
        /// parameters its controller defines.
        /// </summary>
        public void SetBool(string name, bool value) => m_bools[name] = value;
        public bool GetBool(string name) => m_bools.TryGetValue(name, out var value) && value;
        /// <summary>
        /// This stub keeps triggers forever, whereas Unity resets a trigger once a transition
        /// consumes it.
        /// </summary>
        public void SetTrigger(string name) => m_triggers.Add(name);
        internal IEnumerable<string> Parameters
        {
            get
            {
                foreach (var pair in m_bools)
                    yield return $"{pair.Key}={pair.Value}";
                foreach (var trigger in m_triggers)
                    yield return trigger;
            }
        }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_clip;
        [SerializeField] private bool m_loop;
        [SerializeField] private float m_pitch = 1f;
        [SerializeField] private float m_spatialBlend = 1f;
        [SerializeField] private float m_volume = 1f;

        public AudioClip clip { get => m_clip; set => m_clip = value; }
        public bool loop { get => m_loop; set => m_loop = value; }
        public float pitch { get => m_pitch; set => m_pitch = value; }
        public float spatialBlend { get => m_spatialBlend; set => m_spatialBlend = value; }
        public float volume { get => m_volume; set => m_volume = value; }
        public bool isPlaying { get; private set; }

        public void Play()
        {
            // Nothing is heard here, and isPlaying stays true until Stop, whereas in Unity it
            // turns false when a non-looping clip ends.
            isPlaying = m_clip != null;
            if (m_clip != null)
                PlayerHost.Print($"[audio] {m_clip.name}");
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null)
                PlayerHost.Print($"[audio] {clip.name}");
        }

        public void Stop() => isPlaying = false;
    }
}

namespace UnityEngine.Audio
{
    [Serializable]
    public class AudioMixerParameter
    {
        public string name;
        public float value;
    }

    /// <summary>GetFloat/SetFloat work on the exposed parameters its asset names.</summary>
    public class AudioMixer : Object
    {
        [SerializeField] private List<AudioMixerParameter> m_parameters = new List<AudioMixerParameter>();

        public bool GetFloat(string name, out float value)
        {
            var parameter = m_parameters.Find(p => p.name == name);
            value = parameter?.value ?? 0f;
            return parameter != null;
        }

        public bool SetFloat(string name, float value)
        {
            var parameter = m_parameters.Find(p => p.name == name);
            if (parameter != null)
                parameter.value = value;
            return parameter != null;
        }
    }
}

namespace UnityEngine.Tilemaps
{
    public class TileBase : ScriptableObject { }

    public class Tile : TileBase
    {
        [SerializeField] private Sprite m_sprite;
        public Sprite sprite { get => m_sprite; set => m_sprite = value; }
    }

    public class Tilemap : Behaviour
    {
        private readonly Dictionary<Vector3Int, TileBase> m_tiles = new Dictionary<Vector3Int, TileBase>();

        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tile == null)
                m_tiles.Remove(position);
            else
                m_tiles[position] = tile;
        }

        public TileBase GetTile(Vector3Int position) => m_tiles.TryGetValue(position, out var tile) ? tile : null;
        public T GetTile<T>(Vector3Int position) where T : TileBase => GetTile(position) as T;
        public void RefreshAllTiles() { }
    }

    public class TilemapRenderer : Renderer { }
}

namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour { }
}

namespace UnityEngine.Rendering.Universal
{
    /// <summary>The shape is kept in private fields, as in URP; GameStageObject sets them by reflection.</summary>
    public class ShadowCaster2D : Behaviour
    {
        [SerializeField] private Vector3[] m_ShapePath;
        [SerializeField] private int m_ShapePathHash;
        [SerializeField] private bool m_CastsShadows = true;

        public bool castsShadows { get => m_CastsShadows; set => m_CastsShadows = value; }
        public Vector3[] shapePath => m_ShapePath;
    }
}

namespace UnityEngine
{
    public class Grid : Behaviour { }
}
