/*
 * Base timeline clip asset for post-process effects. CreatePlayable clones the serialized
 * behaviour into a ScriptPlayable with no inputs, and subclasses such as BlackWhiteFlashClipAsset
 * supply their own behaviour type.
 */
namespace CustomTimeline
{
    using UnityEngine;
    using UnityEngine.Playables;

    public class PostProcessClipAsset : PlayableAsset
    {
        //publicity to serialize
        public PostProcessClipBehaviour behaviour = null;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            return ScriptPlayable<PostProcessClipBehaviour>.Create(graph, behaviour, 0);
        }
    }
}
