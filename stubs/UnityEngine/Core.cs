// A plain stand-in for the Unity engine (objects, components, the frame loop): not the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public string name { get; set; }

        public static implicit operator bool(Object obj) => obj is not null && !obj.destroyed;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a ? a : null, b ? b : null);
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void DestroyImmediate(Object obj)
        {
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToArray())
                {
                    DestroyImmediate(child.gameObject);
                }
                go.transform.SetParent(null, false);
                foreach (var component in go.components)
                {
                    if (component is Behaviour behaviour && behaviour.awake)
                    {
                        if (behaviour.enabled)
                        {
                            behaviour.Call("OnDisable");
                        }
                        behaviour.Call("OnDestroy");
                    }
                    component.destroyed = true;
                    StandInEngine.components.Remove(component);
                }
            }
            obj.destroyed = true;
        }
    }

    public class ScriptableObject : Object { }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        /// <summary>
        /// The component is only recorded here, and its Awake, OnEnable and Start wait for the next
        /// RunFrame; Unity calls Awake and OnEnable inside AddComponent when the object is active.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            StandInEngine.components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// includeInactive is ignored, and nothing is ever inactive in this stub; Unity skips
        /// components on inactive objects unless it is true.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        internal bool awake, started;
        bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled != value && awake)
                {
                    Call(value ? "OnEnable" : "OnDisable");
                }
                m_Enabled = value;
            }
        }

        internal void Call(string method) =>
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// The value each step yields is ignored, and the routine resumes once per frame and
        /// returns nothing; Unity honours yield instructions such as WaitForSeconds and returns a
        /// Coroutine.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                StandInEngine.coroutines.Add((this, routine));
            }
        }
    }

    public enum Space { World, Self }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        public Transform parent { get; private set; }

        N.Matrix4x4 ParentMatrix => parent == null ? N.Matrix4x4.Identity :
            Matrix4x4.TRS(parent.localPosition, parent.localRotation, parent.localScale).n * parent.ParentMatrix;

        public Vector3 position
        {
            get => new Vector3(N.Vector3.Transform(localPosition.n, ParentMatrix));
            set
            {
                N.Matrix4x4.Invert(ParentMatrix, out var inverse);
                localPosition = new Vector3(N.Vector3.Transform(value.n, inverse));
            }
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 lossyScale => parent == null ? localScale : new Vector3(N.Vector3.Multiply(parent.lossyScale.n, localScale.n));

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            this.parent?.children.Remove(this);
            this.parent = parent;
            parent?.children.Add(this);
            // Only position and rotation are kept; Unity's SetParent with worldPositionStays true
            // also adjusts local scale so that the world scale stays the same.
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            var turn = new Quaternion(N.Quaternion.CreateFromAxisAngle(N.Vector3.Normalize(axis.n), angle * MathF.PI / 180f));
            if (relativeTo == Space.Self)
            {
                localRotation = localRotation * turn;
            }
            else
            {
                rotation = turn * rotation;
            }
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// This returns the first Camera ever added, whatever its tag or enabled state; Unity's
        /// Camera.main looks for an enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => StandInEngine.components.OfType<Camera>().FirstOrDefault();

        public Matrix4x4 worldToCameraMatrix =>
            Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(1, 1, -1)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    // The stand-in's own frame loop: Unity's player runs the frames, here the host program calls RunFrame.
    public static class StandInEngine
    {
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<(MonoBehaviour owner, IEnumerator routine)> coroutines = new List<(MonoBehaviour, IEnumerator)>();

        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            var behaviours = components.OfType<Behaviour>().ToArray();
            var waiting = coroutines.ToArray();
            foreach (var behaviour in behaviours.Where(b => b && !b.awake))
            {
                behaviour.awake = true;
                behaviour.Call("Awake");
                if (behaviour.enabled)
                {
                    behaviour.Call("OnEnable");
                }
            }
            foreach (var behaviour in behaviours.Where(b => b && b.enabled && !b.started))
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }
            foreach (var behaviour in behaviours.Where(b => b && b.enabled))
            {
                behaviour.Call("Update");
            }
            foreach (var coroutine in waiting)
            {
                if (!coroutine.owner || !coroutine.routine.MoveNext())
                {
                    coroutines.Remove(coroutine);
                }
            }
            foreach (var particleSystem in components.OfType<ParticleSystem>().Where(p => p.isPlaying))
            {
                particleSystem.time += deltaTime;
            }
            foreach (var behaviour in behaviours.Where(b => b && b.enabled))
            {
                behaviour.Call("LateUpdate");
            }
        }
    }

    public class RangeAttribute(float min, float max) : Attribute { }

    public class MinAttribute(float min) : Attribute { }

    public class HeaderAttribute(string header) : Attribute { }

    public class ExecuteInEditModeAttribute : Attribute { }
}
