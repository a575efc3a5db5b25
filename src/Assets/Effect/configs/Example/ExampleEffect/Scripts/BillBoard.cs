/*
 * After each frame's updates, copies the main camera's rotation onto this object, so it always
 * faces the same way as the camera.
 */
using UnityEngine;

public class BillBoard : MonoBehaviour
{
    Transform _myTrans;

    void Awake() {
        _myTrans = transform;
    }

    void LateUpdate() {
      _myTrans.rotation = Camera.main.transform.rotation;
    }
}
