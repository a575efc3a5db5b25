/*
 * Every frame, including in edit mode, writes the particle system's playback time into the
 * _particleTime float of its material instance until the system stops. The instance created by
 * reading renderer.material is destroyed with the component.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SetTimeToShader : MonoBehaviour
{

    private ParticleSystemRenderer ps_renderer;
    private ParticleSystem ps;
    private Material ps_mat;

    // Use this for initialization
    void Start()
    {
        ps_renderer = GetComponent<ParticleSystemRenderer>();
        ps = GetComponent<ParticleSystem>();
        ps_mat = ps_renderer.material;  
    }

    // Update is called once per frame
    void Update()
    {
        if (ps_renderer != null && ps.isStopped == false)
        {
            if (ps_mat)
            {
                ps_mat.SetFloat("_particleTime", ps.time);
            }
        }
    }
    void OnDestroy()
    {
        if(ps_mat != null)
        {
            DestroyImmediate(ps_mat);
        }      
    }
}
