/*
 * Keeps a particle renderer's material in step with whether rootTransform is mirrored on X. Start
 * caches the renderer and sets the material state once from the sign of rootTransform's world X
 * scale. Update then re-applies it only when that sign flips, tracked by isBackSide. A negative
 * scale enables _BackSide_ON and swaps the two cull values. OnSetMaterialMirror lets other code
 * force either state without touching isBackSide.
 */
using UnityEngine;

public class EffectMirror : MonoBehaviour
{
    /// <summary>
    /// Property IDs are computed once so the SetFloat calls avoid string lookups.
    /// </summary>
    public static int _FirstCullId = Shader.PropertyToID("_FirstCull");
    public static int _SecondCullId = Shader.PropertyToID("_SecondCull");

    public Transform rootTransform;
    private ParticleSystemRenderer particleRenderer;
    private bool isBackSide;

    private void Start()
    {
        particleRenderer = GetComponent<ParticleSystemRenderer>();
        InitMat();
    }

    // Update is called once per frame
    void Update()
    {
        if (particleRenderer == null || rootTransform == null)
        {
            return;
        }

        // A scale of exactly 0 matches neither branch, so the previous state is kept.
        if (rootTransform.lossyScale.x > 0 && isBackSide == true)
        {
            isBackSide = false;
            SetMaterialMirror(particleRenderer.material, isBackSide);
        }
        else if (rootTransform.lossyScale.x < 0 && isBackSide == false)
        {
            isBackSide = true;
            SetMaterialMirror(particleRenderer.material, isBackSide);
        }
    }

    void InitMat()
    {
        if (particleRenderer == null || rootTransform == null)
        {
            return;
        }

        if (rootTransform.lossyScale.x > 0)
        {
            isBackSide = false;
            SetMaterialMirror(particleRenderer.material, isBackSide);
        }
        else if (rootTransform.lossyScale.x < 0)
        {
            isBackSide = true;
            SetMaterialMirror(particleRenderer.material, isBackSide);
        }
    }

    public void OnSetMaterialMirror(bool isBack)
    {
        if (particleRenderer != null)
        {
            SetMaterialMirror(particleRenderer.material, isBack);
        }
    }

    /// <summary>
    /// With isBack, _FirstCull is 2 and _SecondCull is 1; otherwise they are 1 and 2.
    /// particleRenderer.material returns a per-renderer instance, so the shared material asset is
    /// not changed.
    /// </summary>
    void SetMaterialMirror(Material mat, bool isBack)
    {
        if (isBack)
        {
            mat.EnableKeyword("_BackSide_ON");
            mat.SetFloat(_FirstCullId, 2);
            mat.SetFloat(_SecondCullId, 1);
        }
        else
        {
            mat.DisableKeyword("_BackSide_ON");
            mat.SetFloat(_FirstCullId, 1);
            mat.SetFloat(_SecondCullId, 2);
        }
    }
}
