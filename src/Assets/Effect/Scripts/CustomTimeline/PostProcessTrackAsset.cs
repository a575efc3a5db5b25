/*
 * Timeline track that accepts PostProcessClipAsset clips and their subclasses. Its mixer is a
 * plain PostProcessClipBehaviour playable with one input per clip, so the mixer itself does no
 * per-frame work.
 */
namespace CustomTimeline
{
    using UnityEngine;
    using UnityEngine.Playables;
    using UnityEngine.Timeline;

    [TrackClipType(typeof(PostProcessClipAsset))]
    [System.Serializable]
    public class PostProcessTrackAsset : TrackAsset
    {
        public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
        {
            //ScriptPlayable with N inputs       
            return ScriptPlayable<PostProcessClipBehaviour>.Create(graph, inputCount);
        }
    }
}
