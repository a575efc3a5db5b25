/*
 * Declares the black-and-white flash settings a Volume profile can hold: extent, threshold, centre
 * and scale are each clamped to 0 to 1, and speed may take any value from 0 upward.
 */
namespace UnityEngine.Rendering.Universal
{
    [System.Serializable]
    public class CustomBlackWhiteFlash : VolumeComponent
    {
        public ClampedFloatParameter extent = new ClampedFloatParameter(0f, 0f, 1f);
        public ClampedFloatParameter threshold = new ClampedFloatParameter(0.5f, 0f, 1f);
        public ClampedFloatParameter centerX = new ClampedFloatParameter(0.5f, 0f, 1f);
        public ClampedFloatParameter centerY = new ClampedFloatParameter(0.5f, 0f, 1f);
        public ClampedFloatParameter scale = new ClampedFloatParameter(0f, 0f, 1f);
        public MinFloatParameter speed = new MinFloatParameter(0f, 0f);
    }
}
