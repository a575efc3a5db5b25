/*
 * Keeps the most recently awakened instance in a static field and finds a profile component by
 * name, returning null when it is missing or of another type.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class URP_VolumeManager : MonoBehaviour
{
    public static URP_VolumeManager instance;

    private Volume volume;

    private void Awake()
    {
        instance = this;
        volume = GetComponent<Volume>();
    }

    public T GetVolumeComp<T>(string name) where T : VolumeComponent
    {
        return volume.profile.components.Find(comp => comp.name == name) as T;
    }
}
