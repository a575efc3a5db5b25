/*
 * Each frame, places this object on the line from its parent toward the main camera, PullRate of
 * the way along. For example, with PullRate 0.1, a parent at (0,0,0) and the camera at (0,0,-10),
 * the object sits at (0,0,-1). The camera and parent are cached in Start.
 */
using UnityEngine;

public class PullToCamera : MonoBehaviour
{
    public float PullRate = 0.1f;

    Transform _cameraTransform;
    Transform _parentTransform;
    Transform _transform;
    Vector3 _prePosition;

    // Use this for initialization
    void Start()
    {
        _transform = transform;
        _cameraTransform = Camera.main.transform;
        _parentTransform = _transform.parent;
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 cameraPos = _cameraTransform.position;
        Vector3 parentPos = _parentTransform.position;

        //parentPos 指向 cameraPos的矢量
        Vector3 parent2camera = cameraPos - parentPos;
        _transform.position = parentPos + parent2camera* PullRate;
    }
}
