/*
 * Spins the object about Axis in its own space at DegreePerSecond, scaled by frame time; the angle
 * is negated, so a positive rate turns opposite to Transform.Rotate's positive direction.
 */
using UnityEngine;

public class KeepRotating : MonoBehaviour {
    
    public Vector3 Axis = Vector3.up;
    public int DegreePerSecond = 360;

    Transform _transform;

    void Awake()
    {
        _transform = transform;
    }
    // Update is called once per frame
    void Update () {
        _transform.Rotate(Axis, -Time.deltaTime * DegreePerSecond, Space.Self);
    }
}
