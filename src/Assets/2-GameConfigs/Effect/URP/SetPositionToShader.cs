/*
 * Each frame while the particle system plays, builds a matrix and uploads it to the particle
 * material as _invWorldMat. Start caches the renderer's material instance and whether the renderer
 * draws meshes. It also caches the combined local rotation of this object and each consecutive
 * ancestor that has a ParticleSystemRenderer. Update undoes the current transform: the full world
 * position and rotation in mesh mode, otherwise only the camera-space X offset. It then applies
 * that cached rotation, an optional X flip, and the translation again. OnDestroy destroys the
 * material instance.
 */
using UnityEngine;

public class SetPositionToShader : MonoBehaviour
{
    public bool isFlip = false;
    private ParticleSystemRenderer ps_renderer;
    private Transform my_trans;
    private Quaternion not_particle_parent_rotation;
    private bool isMesh;
    private ParticleSystem ps;
    private Material ps_mat;

    // Use this for initialization
    void Start()
    {
        ps_renderer = GetComponent<ParticleSystemRenderer>();

        if (ps_renderer != null)
        {
            ps = GetComponent<ParticleSystem>();
            ps_mat = ps_renderer.material;
            my_trans = transform;
            isMesh = ps_renderer.renderMode == ParticleSystemRenderMode.Mesh;
            // Starts from this object's own local rotation; the loop prepends each
            // particle-renderer ancestor's local rotation and stops at the first ancestor without
            // one.
            not_particle_parent_rotation = my_trans.localRotation;
            Transform parent = my_trans.parent;
            while (parent != null)
            {
                if (parent.gameObject.GetComponent<ParticleSystemRenderer>() == null)
                {
                    break;
                }
                else
                {
                    not_particle_parent_rotation = parent.transform.localRotation * not_particle_parent_rotation;
                    parent = parent.parent;
                }
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (ps_renderer != null && ps.isPlaying)
        {
            Vector4 worldPosition = my_trans.position;
            worldPosition.w = 1f;
            // Only the X of this camera-space position is used, and only when the renderer is not
            // in mesh mode.
            Vector4 camPosition = Camera.main.worldToCameraMatrix * worldPosition;


            Matrix4x4 mat = Matrix4x4.TRS(isMesh ? my_trans.position : new Vector3(camPosition.x, 0f, 0f), isMesh ? my_trans.rotation : Quaternion.identity, Vector3.one);
            Matrix4x4 mat_Inverse = mat.inverse;


            Matrix4x4 flipMat = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(isFlip ? -1 : 1, 1, 1));

            Matrix4x4 rotation_mat = Matrix4x4.TRS(Vector3.zero, isMesh ? not_particle_parent_rotation : Quaternion.identity, Vector3.one);
            // Read right to left: remove the current translation and rotation, apply the cached
            // ancestor rotation (mesh mode only), flip X when isFlip is set, then translate back.
            // In non-mesh mode with isFlip false this reduces to the identity, since T(x) * T(-x)
            // cancels.
            Matrix4x4 result_mat = Matrix4x4.TRS(isMesh ? my_trans.position : new Vector3(camPosition.x, 0f, 0f), Quaternion.identity, Vector3.one) * flipMat * rotation_mat * mat_Inverse;
            ps_mat.SetMatrix("_invWorldMat", result_mat);
        }
    }
    void OnDestroy()
    {
        if (ps_mat != null)
        {
            // ps_renderer.material gave this component its own copy, so it is destroyed along with
            // the component.
            DestroyImmediate(ps_mat);
        }
    }
}
