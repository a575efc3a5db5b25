/*
 * Timeline clip that animates the CustomBlackWhiteFlash volume component over the clip's length.
 * The clip asset hands its serialized behaviour to ScriptPlayable.Create as a template. The
 * behaviour finds the volume component lazily through URP_VolumeManager. When the clip starts, it
 * activates the component and applies the curves at time 0, and it deactivates the component on
 * pause. Each processed frame with positive weight advances a normalized clock by deltaTime
 * divided by the clip duration and evaluates the extent, threshold, scale and speed curves there.
 * centerX and centerY stay fixed.
 */
namespace CustomTimeline
{
    using UnityEngine;
    using UnityEngine.Playables;
    using UnityEngine.Timeline;

    public class BlackWhiteFlashClipAsset : PostProcessClipAsset
    {
        //publicity to serialize
        public BlackWhiteFlashTrackBehaviour trackBehaviour = null;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            // The serialized trackBehaviour acts as a template; the created playable gets a clone
            // of it with no inputs.
            return ScriptPlayable<BlackWhiteFlashTrackBehaviour>.Create(graph, trackBehaviour, 0);
        }
    }

    [System.Serializable]
    public class BlackWhiteFlashTrackBehaviour : PostProcessClipBehaviour
    {
        /// <summary>
        /// Same key EffectGlobalSettings uses, so both reach the same volume component.
        /// </summary>
        private const string blackWhiteFlashName = "CustomBlackWhiteFlash";
        private UnityEngine.Rendering.Universal.CustomBlackWhiteFlash m_BlackWhiteFlash;

        /// <summary>
        /// Curve-based form of the volume component's fields: extent, threshold, scale and speed
        /// are evaluated at normalized clip time, while the centre is constant.
        /// </summary>
        [System.Serializable]
        public struct BlackWhiteFlashSettings
        {
            public ParticleSystem.MinMaxCurve extent;

            public ParticleSystem.MinMaxCurve threshold;

            [Range(0, 1)]
            public float centerX;

            [Range(0, 1)]
            public float centerY;

            public ParticleSystem.MinMaxCurve scaleCurve;

            public ParticleSystem.MinMaxCurve speedCurve;

            public BlackWhiteFlashSettings(float extent, float threshold, float centerX, float centerY)
            {
                // MinMaxCurve(1, curve) is the curve times 1. Two equal keys at 0 and 1 make it a
                // flat line at the given value, and scale and speed start as flat lines at 0.
                this.extent = new ParticleSystem.MinMaxCurve(1, new AnimationCurve(new Keyframe[] { new Keyframe(0, extent), new Keyframe(1, extent) }));
                this.threshold = new ParticleSystem.MinMaxCurve(1, new AnimationCurve(new Keyframe[] { new Keyframe(0, threshold), new Keyframe(1, threshold) }));
                this.centerX = centerX;
                this.centerY = centerY;
                this.scaleCurve = new ParticleSystem.MinMaxCurve(1, new AnimationCurve(new Keyframe[] { new Keyframe(0, 0), new Keyframe(1, 0) }));
                this.speedCurve = new ParticleSystem.MinMaxCurve(1, new AnimationCurve(new Keyframe[] { new Keyframe(0, 0), new Keyframe(1, 0) }));
            }
        }

        /// <summary>
        /// Defaults are extent 0, threshold 0.5 and centre (0.5, 0.5).
        /// </summary>
        public BlackWhiteFlashSettings settings = new BlackWhiteFlashSettings(0f, 0.5f, 0.5f, 0.5f);

        public UnityEngine.Rendering.Universal.CustomBlackWhiteFlash blackWhiteFlash
        {
            get
            {
                // Retried on each access while still null, and skipped while URP_VolumeManager has
                // no instance, so callers must handle a null result.
                if (m_BlackWhiteFlash == null && URP_VolumeManager.instance != null)
                {
                    m_BlackWhiteFlash = URP_VolumeManager.instance.GetVolumeComp<UnityEngine.Rendering.Universal.CustomBlackWhiteFlash>(blackWhiteFlashName);
                }
                return m_BlackWhiteFlash;
            }
        }

        public float start;
        public float end;
        private BlackWhiteFlashSettings preSettings;
        /// <summary>
        /// Normalized clip progress: 0 when the clip starts and about 1 at its end.
        /// </summary>
        private float processTime;
        private double processStep;
        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            if (blackWhiteFlash != null)
            {
                blackWhiteFlash.active = true;
                SetBlackWhiteFlash(ref settings, 0);
                processTime = 0;
                // Reciprocal of the clip duration in seconds. A 2 s clip gives 0.5, so processTime
                // reaches 1 after 2 s of accumulated deltaTime.
                processStep = 1 / playable.GetDuration();
            }
        }

        public override void OnBehaviourPause(Playable playable, FrameData info)
        {
            if (blackWhiteFlash != null)
            {
                // Only deactivates; the parameter values written during the clip stay on the
                // component.
                blackWhiteFlash.active = false;
            }
        }

        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            // Frames where the clip has no weight neither advance the clock nor write values.
            if (info.weight > 0)
            {
                processTime += info.deltaTime * (float)processStep;
                SetBlackWhiteFlash(ref settings, processTime);
            }
        }

        /// <summary>
        /// Curves are evaluated at the given normalized time, and the centre values are copied as
        /// they are.
        /// </summary>
        public void SetBlackWhiteFlash(ref BlackWhiteFlashSettings settings, float time)
        {
            if (blackWhiteFlash != null)
            {
                blackWhiteFlash.extent.value = settings.extent.Evaluate(time);
                blackWhiteFlash.threshold.value = settings.threshold.Evaluate(time);
                blackWhiteFlash.centerX.value = settings.centerX;
                blackWhiteFlash.centerY.value = settings.centerY;
                blackWhiteFlash.scale.value = settings.scaleCurve.Evaluate(time);
                blackWhiteFlash.speed.value = settings.speedCurve.Evaluate(time);
            }
        }
    }
}
