// A plain stand-in for the Unity engine's materials, renderers and particle systems: nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        /// <summary>
        /// Every name yields a new shader here, so Find never returns null; Unity returns null for
        /// a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };

        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out int id))
            {
                ids[name] = id = ids.Count + 1;
            }
            return id;
        }
    }

    public class Material(Shader shader) : Object
    {
        Dictionary<int, object> properties = new Dictionary<int, object>();
        HashSet<string> keywords = new HashSet<string>();
        public Shader shader { get; } = shader;

        public Material(Material source) : this(source.shader)
        {
            CopyPropertiesFromMaterial(source);
        }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            properties = new Dictionary<int, object>(mat.properties);
            keywords = new HashSet<string>(mat.keywords);
        }

        T Get<T>(int id) => properties.TryGetValue(id, out object value) ? (T)value : default;

        public void SetFloat(int id, float value) => properties[id] = value;
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public float GetFloat(int id) => Get<float>(id);
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public void SetColor(int id, Color value) => properties[id] = value;
        public Color GetColor(int id) => Get<Color>(id);
        public void SetVector(int id, Vector4 value) => properties[id] = value;
        public Vector4 GetVector(int id) => Get<Vector4>(id);
        public void SetMatrix(string name, Matrix4x4 value) => properties[Shader.PropertyToID(name)] = value;
        public Matrix4x4 GetMatrix(string name) => Get<Matrix4x4>(Shader.PropertyToID(name));
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
    }

    public class Renderer : Component
    {
        Material instance;
        public Material sharedMaterial { get; set; }

        // The first use copies the shared material into the renderer's own one.
        public Material material
        {
            get
            {
                if (!ReferenceEquals(sharedMaterial, instance))
                {
                    instance = sharedMaterial = new Material(sharedMaterial);
                }
                return instance;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public enum ParticleSystemRenderMode { Billboard, Mesh }

    public class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode { get; set; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool isStopped => !isPlaying;
        public float time { get; internal set; }

        /// <summary>
        /// Only this system starts; Unity's Play also plays child systems unless told not to.
        /// </summary>
        public void Play() => isPlaying = true;

        public void Stop()
        {
            isPlaying = false;
            time = 0;
        }

        public struct MinMaxCurve(float multiplier, AnimationCurve curve)
        {
            public float Evaluate(float time) => multiplier * curve.Evaluate(time);
        }
    }
}
