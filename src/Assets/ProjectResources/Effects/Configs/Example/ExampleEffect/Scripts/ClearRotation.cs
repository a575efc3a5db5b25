/*
 * Keeps this object's rotation fixed relative to the main camera, using the offset it had when the
 * camera was first found. Initialization waits in Update until Camera.main exists. It then records
 * the offset for this object if it has a mesh renderer, and for it and each child system if it is
 * a particle system. Afterwards, particle transforms are reoriented in Update while the root
 * system plays, and a mesh renderer is reoriented in LateUpdate.
 */
using UnityEngine;

public class ClearRotation : MonoBehaviour
{

    Quaternion SelfRot;//自身起始朝向
    bool isParticleRenderer;
    bool isMeshRenderer;
    ParticleSystem ps;
    Quaternion[] ParticleStartDiffRot;//粒子与摄像机原始朝向之间的角度,每个子system都有一个
    Quaternion CameraStartRot;
    bool isInit;
    Quaternion diffRot;

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (Camera.main && !isInit) {
            SelfRot = transform.localRotation;
            isParticleRenderer = GetComponent<ParticleSystemRenderer>() != null;
            isMeshRenderer = GetComponent<MeshRenderer>() != null;
            CameraStartRot = Camera.main.transform.rotation;
            if (isMeshRenderer) {                
                // Stored once; LateUpdate multiplies the current camera rotation by it.
                diffRot = SelfRot * Quaternion.Inverse(CameraStartRot);
            }
            if (isParticleRenderer) {                
                ps = GetComponent<ParticleSystem>();
                ParticleSystem[] pss = ps.GetComponentsInChildren<ParticleSystem>();
                ParticleStartDiffRot = new Quaternion[pss.Length];
                for (int i = 0; i < pss.Length; i++) {
                    // Offset from the camera's start rotation to each system's world rotation;
                    // applying camera * offset later keeps each system at that offset as the
                    // camera turns.
                    ParticleStartDiffRot[i] = Quaternion.Inverse(CameraStartRot) * pss[i].transform.rotation;
                }
            }
            isInit = true;
        }
        if (isInit && isParticleRenderer) {  
            if (ps.isPlaying) {                
                // Looked up again each frame; index i is matched to the offset array built at
                // initialization, in GetComponentsInChildren order.
                ParticleSystem[] pss = ps.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < pss.Length; i++) {
                    pss[i].transform.rotation = Camera.main.transform.rotation * ParticleStartDiffRot[i];
                }
            }         
        }
    }

    void LateUpdate() {
        if (isInit && isMeshRenderer) {                
            transform.rotation = Camera.main.transform.rotation * diffRot;
        }
    }
}
