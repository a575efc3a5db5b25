/*
 * Animates the _offset float of a material by sampling FrameOverTime. Start gives each child
 * renderer whose shader name contains the given string its own material copy. It checks skinned
 * renderers first and falls back to mesh renderers only when there are none. mat ends up pointing
 * at the last copy made, and only that copy is animated. play starts a coroutine that walks
 * normalized time from 0 to 1 over period seconds, restarting when loop is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VertexAnimation : MonoBehaviour
{
    public AnimationCurve FrameOverTime;
    public float period;
    public bool PlayOnAwake;
    public bool loop;
    Material mat;
    // Use this for initialization
    void Start()
    {
        string shaderName = "Lorvelix/Character/VertexScale";
        SkinnedMeshRenderer[] skinnedMeshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
        if (skinnedMeshRenderers.Length > 0)
        {
            foreach (var render in skinnedMeshRenderers)
            {
                if (render.sharedMaterial.shader.name.Contains(shaderName))
                {
                    mat = new Material(render.sharedMaterial);
                    render.sharedMaterial = mat;
                }
            }
        }
        else
        {
            MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>();
            foreach (var render in meshRenderers)
            {
                if (render.sharedMaterial.shader.name.Contains(shaderName))
                {
                    mat = new Material(render.sharedMaterial);
                    render.sharedMaterial = mat;
                }
            }
        }

        if (PlayOnAwake)
        {
            play();
        }
    }
    IEnumerator evaluate(float period)
    {
        float t = 0;
        float fvalue = 0;
        while (t < 1)
        {
            // t is normalized time: with period 2 and a 0.016 s frame, t grows by 0.008 per frame,
            // and the last sample can land slightly above 1.
            t += Time.deltaTime / period;
            fvalue = FrameOverTime.Evaluate(t);
            mat.SetFloat("_offset", fvalue);
            yield return null;
        }
        if (loop)
        {
            play();
        }

    }
    public void play()
    {
        if (mat)
        {
            StartCoroutine(evaluate(period));
        }
    }
    /// <summary>
    /// Sets _offset back to 0 but leaves a running coroutine going.
    /// </summary>
    public void reset()
    {
        mat.SetFloat("_offset", 0);
    }
}
