/*
 * Gives each test helpers to build GameObjects in the engine's shared scene, step that scene in
 * fixed frames and compare results within a tolerance. The CollectionBehavior attribute runs the
 * assembly's tests one at a time, because they all share the scene. Dispose destroys only the
 * recorded root objects; objects made under a parent are left to their root.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Builds a scene as the example does; the engine's scene is static, so each test destroys what it made.
public abstract class SceneTest : IDisposable
{
    /// <summary>
    /// Holds only the objects made without a parent, in creation order.
    /// </summary>
    readonly List<GameObject> roots = new List<GameObject>();

    protected GameObject Make(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        if (parent == null)
        {
            roots.Add(go);
        }
        // Passing false keeps the new object's default local position and rotation, so a child
        // starts exactly at its parent's origin.
        go.transform.SetParent(parent, false);
        return go;
    }

    protected ParticleSystemRenderer Particles(string name, Transform parent = null, string shader = "Effect/Particle")
    {
        var go = Make(name, parent);
        go.AddComponent<ParticleSystem>().Play();
        var renderer = go.AddComponent<ParticleSystemRenderer>();
        renderer.sharedMaterial = new Material(Shader.Find(shader));
        return renderer;
    }

    protected Camera MakeCamera(Vector3 position, Quaternion rotation)
    {
        var camera = Make("Main Camera").AddComponent<Camera>();
        camera.transform.position = position;
        camera.transform.rotation = rotation;
        return camera;
    }

    protected static void Run(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            // Each frame advances 0.25 s, so Run(4) covers one second.
            StandInEngine.RunFrame(0.25f);
        }
    }

    protected static void Near(Vector4 expected, Vector4 actual)
    {
        // Sums the absolute differences of all four components and requires that sum to round to 0
        // at four decimals, so the total error must stay below 0.00005.
        Assert.Equal(0, Math.Abs(expected.x - actual.x) + Math.Abs(expected.y - actual.y) + Math.Abs(expected.z - actual.z) + Math.Abs(expected.w - actual.w), 4);
    }

    protected static void Near(Quaternion expected, Quaternion actual)
    {
        // Compares raw components, so a quaternion and its negation do not match here, even though
        // they are the same rotation.
        Near(new Vector4(expected.x, expected.y, expected.z, expected.w), new Vector4(actual.x, actual.y, actual.z, actual.w));
    }

    protected static void Near(float[] expectedRows, Matrix4x4 actual)
    {
        for (int i = 0; i < 12; i++)
        {
            // Index i maps to row i / 4 and column i % 4, so the 12 entries cover the top three
            // rows (i = 7 is row 1, column 3); the bottom row is not checked.
            Assert.Equal(expectedRows[i], actual[i / 4, i % 4], 4);
        }
    }

    public void Dispose()
    {
        foreach (var go in roots)
        {
            UnityEngine.Object.DestroyImmediate(go);
        }
    }
}
