/*
 * Drives a CustomBlackWhiteFlash volume component, fetched by name from URP_VolumeManager, while
 * this component is enabled. OnEnable looks the volume component up once and snapshots its six
 * current parameter values. It then activates the component and pushes the inspector settings.
 * OnDisable writes the snapshot back and deactivates the component. Both writes go through
 * SetBlackWhiteFlash, which changes values only when isOverrideBlackWhiteFlash is set. With that
 * flag off, the component is still activated and deactivated, but its values are left as they
 * were.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class EffectGlobalSettings : MonoBehaviour
{
    /// <summary>
    /// Key passed to URP_VolumeManager.GetVolumeComp; BlackWhiteFlashTrackBehaviour uses the same
    /// string, so both drive the same volume component.
    /// </summary>
    public const string blackWhiteFlashName = "CustomBlackWhiteFlash";

    [System.Serializable]
    public struct BlackWhiteFlashSettings
    {
        [Range(0f, 1f)]
        public float extent;
        [Range(0f, 1f)]
        public float threshold;
        [Range(0f, 1f)]
        public float centerX;
        [Range(0f, 1f)]
        public float centerY;
        [Range(0f, 1f)]
        public float scale;
        [Min(0f)]
        public float speed;

        public BlackWhiteFlashSettings(float extent, float threshold, float centerX, float centerY, float scale, float speed)
        {
            this.extent = extent;
            this.threshold = threshold;
            this.centerX = centerX;
            this.centerY = centerY;
            this.scale = scale;
            this.speed = speed;
        }
    }

    /// <summary>
    /// Defaults are extent 0, threshold 0.5, centre (0.5, 0.5), scale 0 and speed 0.
    /// </summary>
    public BlackWhiteFlashSettings blackWhiteFlashSettings = new BlackWhiteFlashSettings(0f, 0.5f, 0.5f, 0.5f, 0f, 0f);

    public bool isOverrideBlackWhiteFlash = false;
    /// <summary>
    /// Filled from the volume component in OnEnable and written back in OnDisable.
    /// </summary>
    private BlackWhiteFlashSettings preBlackWhiteFlashSettings;
    private CustomBlackWhiteFlash blackWhiteFlash;
    private void OnEnable()
    {
        if (blackWhiteFlash == null)
        {
            // The result is cached across disable/enable cycles, and the lookup is retried on each
            // enable while it is still null.
            blackWhiteFlash = URP_VolumeManager.instance.GetVolumeComp<CustomBlackWhiteFlash>(blackWhiteFlashName);
        }
        if (blackWhiteFlash != null)
        {
            preBlackWhiteFlashSettings = new BlackWhiteFlashSettings(
                blackWhiteFlash.extent.value,
                blackWhiteFlash.threshold.value,
                blackWhiteFlash.centerX.value,
                blackWhiteFlash.centerY.value,
                blackWhiteFlash.scale.value,
                blackWhiteFlash.speed.value
                );
            blackWhiteFlash.active = true;
            SetBlackWhiteFlash(ref blackWhiteFlashSettings);
        }
    }

    private void OnDisable()
    {
        if (blackWhiteFlash != null)
        {
            SetBlackWhiteFlash(ref preBlackWhiteFlashSettings);
            blackWhiteFlash.active = false;
        }
    }

    /// <summary>
    /// Copies all six fields onto the volume parameters; ref only avoids copying the struct, and
    /// the settings are not changed. Does nothing when the lookup failed or the override flag is
    /// off.
    /// </summary>
    public void SetBlackWhiteFlash(ref BlackWhiteFlashSettings settings)
    {
        if (blackWhiteFlash != null && isOverrideBlackWhiteFlash)
        {
            blackWhiteFlash.extent.value = settings.extent;
            blackWhiteFlash.threshold.value = settings.threshold;
            blackWhiteFlash.centerX.value = settings.centerX;
            blackWhiteFlash.centerY.value = settings.centerY;
            blackWhiteFlash.scale.value = settings.scale;
            blackWhiteFlash.speed.value = settings.speed;
        }
    }
}
