/*
 * Base playable behaviour for post-process clips and the track mixer; its ProcessFrame does
 * nothing, so per-frame work happens in subclasses.
 */
namespace CustomTimeline
{
    using UnityEngine;
    using UnityEngine.Playables;

    public class PostProcessClipBehaviour : PlayableBehaviour
    {
        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
        }
    }
}
