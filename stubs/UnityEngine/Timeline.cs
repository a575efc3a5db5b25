// A plain stand-in for Unity's Playables and Timeline: a director plays one track's clips on the frame loop.
using System;
using System.Collections.Generic;
using UnityEngine.Timeline;

namespace UnityEngine.Playables
{
    public abstract class PlayableAsset : ScriptableObject
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);
    }

    public class PlayableBehaviour
    {
        public virtual void OnBehaviourPlay(Playable playable, FrameData info) { }
        public virtual void OnBehaviourPause(Playable playable, FrameData info) { }
        public virtual void ProcessFrame(Playable playable, FrameData info, object playerData) { }
        internal new object MemberwiseClone() => base.MemberwiseClone();
    }

    public class Playable
    {
        internal PlayableBehaviour behaviour;
        internal double duration = double.PositiveInfinity;

        public double GetDuration() => duration;
    }

    public class ScriptPlayable<T> : Playable where T : PlayableBehaviour, new()
    {
        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount) => Create(graph, null, inputCount);

        public static ScriptPlayable<T> Create(PlayableGraph graph, T template, int inputCount) =>
            new ScriptPlayable<T> { behaviour = template == null ? new T() : (T)template.MemberwiseClone() };
    }

    public struct PlayableGraph { }

    public struct FrameData
    {
        public float weight { get; internal set; }
        public float deltaTime { get; internal set; }
    }

    public class PlayableDirector : Behaviour
    {
        public PlayableAsset playableAsset { get; set; }
        TrackAsset track;
        Playable mixer;
        double time;

        void Start()
        {
            track = (TrackAsset)playableAsset;
            mixer = track.CreatePlayable(new PlayableGraph(), gameObject);
            foreach (var clip in track.clips)
            {
                clip.playable = ((PlayableAsset)clip.asset).CreatePlayable(new PlayableGraph(), gameObject);
                clip.playable.duration = clip.duration;
            }
        }

        void Update()
        {
            time += Time.deltaTime;
            // Every clip and the mixer get weight 1 and null playerData here; in Unity the weight
            // is the playable's blend weight and playerData is the object bound to the track.
            var frame = new FrameData { weight = 1, deltaTime = Time.deltaTime };
            foreach (var clip in track.clips)
            {
                var behaviour = clip.playable.behaviour;
                bool inside = time >= clip.start && time < clip.start + clip.duration;
                if (inside && !clip.playing)
                {
                    behaviour.OnBehaviourPlay(clip.playable, frame);
                }
                if (inside)
                {
                    behaviour.ProcessFrame(clip.playable, frame, null);
                }
                else if (clip.playing)
                {
                    behaviour.OnBehaviourPause(clip.playable, frame);
                }
                clip.playing = inside;
            }
            mixer.behaviour.ProcessFrame(mixer, frame, null);
        }
    }
}

namespace UnityEngine.Timeline
{
    using UnityEngine.Playables;

    public class TimelineClip
    {
        internal Playable playable;
        internal bool playing;
        public Object asset { get; internal set; }
        public double start { get; set; }
        public double duration { get; set; }
    }

    public abstract class TrackAsset : PlayableAsset
    {
        internal readonly List<TimelineClip> clips = new List<TimelineClip>();

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) => CreateTrackMixer(graph, owner, clips.Count);

        /// <summary>
        /// inputCount is ignored and no clip is connected, so the mixer has no inputs; in Unity the
        /// track mixer receives one input per clip, which GetInput and GetInputWeight can read.
        /// </summary>
        public virtual Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount) => ScriptPlayable<PlayableBehaviour>.Create(graph, inputCount);

        public TimelineClip CreateClip<T>() where T : PlayableAsset, new()
        {
            var clip = new TimelineClip { asset = new T() };
            clips.Add(clip);
            return clip;
        }
    }

    public class TrackClipTypeAttribute(Type clipClass) : Attribute { }
}
