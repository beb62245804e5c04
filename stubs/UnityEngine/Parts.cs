// Stand-in for UnityEngine's animation, audio, rendering, particle and mesh components: state only, no output.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Bool = 4 }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public AnimatorControllerParameterType type { get; set; }
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime { get; set; }
    }

    // Bools become parameters when first set; each state lasts 1 s of Time.time.
    public class Animator : Behaviour
    {
        private readonly List<string> parameterNames = new List<string>();
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private float stateStartTime;

        public int parameterCount => parameterNames.Count;

        public AnimatorControllerParameter GetParameter(int index) =>
            new AnimatorControllerParameter { name = parameterNames[index], type = AnimatorControllerParameterType.Bool };

        /// <summary>
        /// An unknown name gives false without the warning Unity logs for a parameter that does not
        /// exist.
        /// </summary>
        public bool GetBool(string name) => bools.TryGetValue(name, out var value) && value;

        public void SetBool(string name, bool value)
        {
            if (!bools.ContainsKey(name)) parameterNames.Add(name);
            if (GetBool(name) != value) stateStartTime = Time.time;
            bools[name] = value;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) =>
            stateStartTime = Time.time - (float.IsInfinity(normalizedTime) ? 0 : normalizedTime);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo { normalizedTime = Time.time - stateStartTime };
    }

    public class Avatar : Object { }

    public class AudioSource : Behaviour
    {
        private bool playing, paused;
        public bool isPlaying => playing;
        public void Play() { playing = true; paused = false; }
        public void Stop() { playing = false; paused = false; }
        public void Pause() { if (playing) { playing = false; paused = true; } }
        public void UnPause() { if (paused) { playing = true; paused = false; } }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, Vector2> textureScales = new Dictionary<string, Vector2>();

        public Material() { }

        public Material(Material source)
        {
            name = source.name + " (Instance)";
            colors = new Dictionary<string, Color>(source.colors);
            textureScales = new Dictionary<string, Vector2>(source.textureScales);
        }

        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out var value) ? value : default;
        public void SetTextureScale(string name, Vector2 value) => textureScales[name] = value;
    }

    // Like Unity, reading material(s) first gives this renderer its own copies of the shared materials.
    public class Renderer : Component
    {
        public bool enabled = true;
        [SerializeField] private Material[] sharedMaterials = new Material[0];
        private bool ownsMaterials;

        private void OwnMaterials()
        {
            if (ownsMaterials) return;
            if (sharedMaterials.Length == 0) sharedMaterials = new Material[1];
            for (var i = 0; i < sharedMaterials.Length; i++)
                sharedMaterials[i] = sharedMaterials[i] == null ? new Material() : new Material(sharedMaterials[i]);
            ownsMaterials = true;
        }

        public Material material
        {
            get { OwnMaterials(); return sharedMaterials[0]; }
            set { OwnMaterials(); sharedMaterials[0] = value; }
        }

        public Material[] materials
        {
            get { OwnMaterials(); return (Material[])sharedMaterials.Clone(); }
            set { sharedMaterials = (Material[])value.Clone(); ownsMaterials = true; }
        }
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] positions = { new Vector3(0, 0, 0), new Vector3(0, 0, 1) };
        public Color startColor = Color.white, endColor = Color.white;
        public float startWidth = 1, endWidth = 1;
        public bool useWorldSpace = true;

        public int positionCount
        {
            get => positions.Length;
            set => Array.Resize(ref positions, value);
        }

        public void SetVertexCount(int count) => positionCount = count;
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
        public void SetPositions(Vector3[] newPositions) => Array.Copy(newPositions, positions, Math.Min(newPositions.Length, positions.Length));
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Transform rootBone;
        public Transform[] bones = new Transform[0];
    }

    public class ParticleSystem : Component
    {
        [SerializeField] private Color startColor = Color.white;
        private bool playing;

        public bool isPlaying => playing;
        public void Play() => playing = true;
        public void Stop() => playing = false;
        public MainModule main => new MainModule(this);

        public struct MainModule
        {
            private readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }

            public Color startColor
            {
                get => system.startColor;
                set => system.startColor = value;
            }
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }
}
