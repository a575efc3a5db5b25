// A plain stand-in for the Volume framework of Unity's render pipeline core: it holds values, renders nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public class VolumeComponent : ScriptableObject
    {
        public bool active = true;
    }

    /// <summary>
    /// There is no overrideState here, so every value counts as set; in Unity a parameter whose
    /// override is off does not apply its value when volumes blend.
    /// </summary>
    public class ClampedFloatParameter(float value, float min, float max)
    {
        float m_Value = Math.Clamp(value, min, max);

        public float value
        {
            get => m_Value;
            set => m_Value = Math.Clamp(value, min, max);
        }
    }

    public class MinFloatParameter : ClampedFloatParameter
    {
        public MinFloatParameter(float value, float min) : base(value, min, float.PositiveInfinity) { }
    }

    public class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        public T Add<T>() where T : VolumeComponent, new()
        {
            var component = new T { name = typeof(T).Name };
            components.Add(component);
            return component;
        }
    }

    public class Volume : MonoBehaviour
    {
        public VolumeProfile profile;
    }
}
