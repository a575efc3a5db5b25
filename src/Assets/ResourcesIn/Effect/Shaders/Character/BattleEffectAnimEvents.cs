/*
 * Applies dissolve and light-shift parameters to character materials through public methods. Start
 * gathers each non-particle child renderer, inactive ones included, whose shared material's shader
 * name contains Custom/CarToonRender. It keeps each renderer and its original shared material at
 * the same index. The other methods read renderer.material, which gives each renderer its own
 * instance. They either write inspector values into it or copy values back from the stored shared
 * material. The light direction's Y is mirrored by the sign of the world X scale, so lighting
 * follows a flipped character.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleEffectAnimEvents : MonoBehaviour
{
    /// <summary>
    /// Shader property IDs are cached once; _StartDissolve is a keyword name rather than a
    /// property, so it stays a string.
    /// </summary>
    public class ShaderIDs
    {
        public static readonly int _DissolveStartTime = Shader.PropertyToID("_DissolveStartTime");
        public static readonly int _DissolveSpeed = Shader.PropertyToID("_DissolveSpeed");
        public static readonly int _DissolveColorA = Shader.PropertyToID("_DissolveColorA");
        public static readonly int _DissolveFactorA = Shader.PropertyToID("_DissolveFactorA");
        public static readonly int _DissolveColorB = Shader.PropertyToID("_DissolveColorB");
        public static readonly int _DissolveFactorB = Shader.PropertyToID("_DissolveFactorB");

        public static readonly int _FakeLightDir = Shader.PropertyToID("_FakeLightDir");
        public static readonly int _BaseTint = Shader.PropertyToID("_BaseTint");
        public static readonly int _BaseIntensity = Shader.PropertyToID("_BaseIntensity");
        public static readonly int _Shadow1Tint = Shader.PropertyToID("_Shadow1Tint");

        public const string _StartDissolve = "_StartDissolve";
    }

    [Header("光照方向")]
    public Vector2 lightAngle;
    [Header("溶解组件")]
    [Min(0)]
    public float dissolveSpeed; //溶解速度
    //------共享的材质
    private List<Material> sharedMats;
    /// <summary>
    /// Parallel to sharedMats: index i in both lists belongs to the same renderer.
    /// </summary>
    private List<Renderer> meshRenderers;
    private void Start()
    {
        meshRenderers = new List<Renderer>();
        sharedMats = new List<Material>();
        Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
        for (int i = 0; i < renderers.Length; ++i)
        {
            // Particle renderers are skipped entirely.
            if (renderers[i] is ParticleSystemRenderer) continue;
            if (renderers[i].sharedMaterial != null && renderers[i].sharedMaterial.shader.name.IndexOf("Custom/CarToonRender") >= 0)
            {
                // The shared material is stored before any instance is made, so it keeps the
                // asset's original values for ResetMat and StopLightShift.
                sharedMats.Add(renderers[i].sharedMaterial);
                meshRenderers.Add(renderers[i]);
            }
        }
    }

    //重置材质
    public void ResetMat()
    {
        for (int i = 0; i < meshRenderers.Count; ++i)
        {
            // Copies every property of the original shared material onto the renderer's instance,
            // undoing values set by the other methods.
            meshRenderers[i].material.CopyPropertiesFromMaterial(sharedMats[i]);
        }
    }

    //开始溶解 设置材质相关的内容
    public void StartDissolve()
    {
        for (int i = 0; i < meshRenderers.Count; ++i)
        {
            Material material = meshRenderers[i].material;
            material.EnableKeyword(ShaderIDs._StartDissolve);

            // Records the dissolve start time once; nothing in this class updates it per frame.
            material.SetFloat(ShaderIDs._DissolveStartTime, Time.time);
            material.SetFloat(ShaderIDs._DissolveSpeed, dissolveSpeed);
            material.SetColor(ShaderIDs._DissolveColorA, dissolveColorA);
            material.SetFloat(ShaderIDs._DissolveFactorA, dissolveFactorA);
            material.SetColor(ShaderIDs._DissolveColorB, dissolveColorB);
            material.SetFloat(ShaderIDs._DissolveFactorB, dissolveFactorB);
        }
    }

    //停止溶解 (取消shader关键字)
    public void StopDissolve()
    {
        for (int i = 0; i < meshRenderers.Count; ++i)
        {
            // Only turns the keyword off; the dissolve values stay on the instance until ResetMat.
            meshRenderers[i].material.DisableKeyword(ShaderIDs._StartDissolve);
        }
    }

    /// <summary>
    /// Light-shift values written by StartLightShift; StopLightShift restores these properties from
    /// the original material instead.
    /// </summary>
    public Color baseColor = Color.white;
    [Min(0)] public float baseIntensity = 1;
    public Color shadowColor1 = Color.black;

    /// <summary>
    /// Dissolve colors and factors, written together with dissolveSpeed by StartDissolve.
    /// </summary>
    public Color dissolveColorA = Color.black;
    public float dissolveFactorA = 1;
    public Color dissolveColorB = Color.white;
    public float dissolveFactorB = 1;

    public void StartLightShift()
    {
        // A world X scale of exactly 0 counts as mirrored (-1). For example, lightAngle (30, 45)
        // on a flipped character becomes (30, -45).
        int dir = transform.lossyScale.x > 0 ? 1 : -1;
        Vector2 fakeLightDir = new Vector2(lightAngle.x, lightAngle.y * dir);

        for (int i = 0; i < meshRenderers.Count; ++i)
        {
            Material mat = meshRenderers[i].material;
            //当前材质的额外参数
            mat.SetVector(ShaderIDs._FakeLightDir, fakeLightDir);
            mat.SetColor(ShaderIDs._BaseTint, baseColor);
            mat.SetFloat(ShaderIDs._BaseIntensity, baseIntensity);
            mat.SetColor(ShaderIDs._Shadow1Tint, shadowColor1);
        }
    }

    public void StopLightShift()
    {
        int dir = transform.lossyScale.x > 0 ? 1 : -1;

        for (int i = 0; i < meshRenderers.Count; ++i)
        {
            Material mat = meshRenderers[i].material;
            Material rawMat = sharedMats[i];

            // The original direction is read from the shared material, and its Y is mirrored the
            // same way as in StartLightShift, so the restored light still matches the facing.
            Vector4 fakeLightDir = rawMat.GetVector(ShaderIDs._FakeLightDir);
            fakeLightDir.y *= dir;

            mat.SetVector(ShaderIDs._FakeLightDir, fakeLightDir);
            mat.SetColor(ShaderIDs._BaseTint, rawMat.GetColor(ShaderIDs._BaseTint));
            mat.SetFloat(ShaderIDs._BaseIntensity, rawMat.GetFloat(ShaderIDs._BaseIntensity));
            mat.SetColor(ShaderIDs._Shadow1Tint, rawMat.GetColor(ShaderIDs._Shadow1Tint));
        }
    }
}
