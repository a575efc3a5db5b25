// Plays the host's part: builds a scene, runs frames and prints what the scripts computed.
using System;
using System.Linq;
using CustomTimeline;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using IDs = BattleEffectAnimEvents.ShaderIDs;

static class Program
{
    /// <summary>
    /// With worldPositionStays false, the new object keeps its default local position, rotation and
    /// scale under parent; a null parent leaves it at the root.
    /// </summary>
    static GameObject Make(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// The system is set playing at once so that each RunFrame advances its time, and each renderer
    /// gets its own new Material on the named shader rather than a shared one.
    /// </summary>
    static ParticleSystemRenderer Particles(string name, Transform parent = null)
    {
        var go = Make(name, parent);
        go.AddComponent<ParticleSystem>().Play();
        var renderer = go.AddComponent<ParticleSystemRenderer>();
        renderer.sharedMaterial = new Material(Shader.Find("Effect/Particle"));
        return renderer;
    }

    static void Run(int frames)
    {
        // Each frame adds 0.25 s to Time.time, so Run(4) covers one second; the calls in Main
        // reach 1.00 s before the first report and 2.00 s before the last.
        for (int i = 0; i < frames; i++)
        {
            StandInEngine.RunFrame(0.25f);
        }
    }

    /// <summary>
    /// Lists the first three rows in reading order: i runs from 0 to 11, i / 4 picks the row and i
    /// % 4 the column, so i = 6 reads m[1, 2].
    /// </summary>
    static string Rows(Matrix4x4 m) => string.Join(" ", Enumerable.Range(0, 12).Select(i => m[i / 4, i % 4].ToString("F2")));

    static string Side(Material m) => $"_BackSide_ON {m.IsKeywordEnabled("_BackSide_ON")}, _FirstCull {m.GetFloat("_FirstCull")}, _SecondCull {m.GetFloat("_SecondCull")}";

    static string Flash(CustomBlackWhiteFlash f) =>
        $"active {f.active}, extent {f.extent.value:F3}, threshold {f.threshold.value:F2}, center ({f.centerX.value:F2}, {f.centerY.value:F2}), scale {f.scale.value:F2}, speed {f.speed.value:F2}";

    static void Main()
    {
        // It is created first, so it is the Camera that Camera.main returns.
        var camera = Make("Main Camera").AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 0, -10);

        var volume = Make("Global Volume").AddComponent<Volume>();
        volume.profile = new VolumeProfile();
        // The profile names the component after its type, which is the name
        // URP_VolumeManager.GetVolumeComp matches; it starts inactive, so the printed active flag
        // shows any change made during the frames.
        var flash = volume.profile.Add<CustomBlackWhiteFlash>();
        flash.active = false;
        // It is added after the profile is assigned, and its Awake runs only in the first frame,
        // so the Volume it fetches already holds the flash component.
        volume.gameObject.AddComponent<URP_VolumeManager>();

        var pullParent = Make("Pull Parent");
        // The child sits at the parent's origin, world (0, 0, 10), which is 20 units in front of
        // the camera at (0, 0, -10).
        pullParent.transform.position = new Vector3(0, 0, 10);
        var pull = Make("PullToCamera", pullParent.transform).AddComponent<PullToCamera>();
        pull.PullRate = 0.25f;

        var billboard = Make("BillBoard").AddComponent<BillBoard>();
        var rotating = Make("KeepRotating").AddComponent<KeepRotating>();
        rotating.DegreePerSecond = 90;

        var clearMesh = Make("ClearRotation Mesh");
        clearMesh.AddComponent<MeshRenderer>();
        clearMesh.transform.rotation = Quaternion.Euler(0, 45, 0);
        clearMesh.AddComponent<ClearRotation>();

        var mirrorRoot = Make("Mirror Root");
        // The negative x scale is set back to 1 before the second J5 reading, so the two lines can
        // be compared.
        mirrorRoot.transform.localScale = new Vector3(-1, 1, 1);
        var mirror = Particles("EffectMirror", mirrorRoot.transform);
        mirror.gameObject.AddComponent<EffectMirror>().rootTransform = mirrorRoot.transform;

        var turned = Make("Turned Parent");
        turned.transform.rotation = Quaternion.Euler(0, 90, 0);
        var meshParticles = Particles("SetPositionToShader Mesh", turned.transform);
        // The child sits one unit along the parent's local z axis, which the 90 degree yaw turns
        // onto the world x axis, giving world (1, 0, 0).
        meshParticles.transform.localPosition = new Vector3(0, 0, 1);
        meshParticles.renderMode = ParticleSystemRenderMode.Mesh;
        meshParticles.gameObject.AddComponent<SetPositionToShader>();

        var timeParticles = Particles("SetTimeToShader");
        timeParticles.gameObject.AddComponent<SetTimeToShader>();

        var vertex = Make("VertexAnimation");
        var skin = Make("Body", vertex.transform).AddComponent<SkinnedMeshRenderer>();
        skin.sharedMaterial = new Material(Shader.Find("Lorvelix/Character/VertexScale"));
        var animation = vertex.AddComponent<VertexAnimation>();
        // With flat tangents the curve eases from 0 to 1 as a smoothstep, for example 0.156 at
        // 0.25 and 0.5 at 0.5.
        animation.FrameOverTime = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        animation.period = 1;
        animation.PlayOnAwake = true;

        var character = Make("Character");
        character.transform.localScale = new Vector3(-1, 1, 1);
        var body = Make("Body", character.transform).AddComponent<MeshRenderer>();
        body.sharedMaterial = new Material(Shader.Find("Custom/CarToonRender"));
        // This is set on the shared material before any renderer copy exists, so every later copy
        // of this material starts from this direction.
        body.sharedMaterial.SetVector(IDs._FakeLightDir, new Vector4(0.2f, 0.4f, 0, 0));
        var events = character.AddComponent<BattleEffectAnimEvents>();
        events.lightAngle = new Vector2(1, 0.5f);
        events.dissolveSpeed = 2;

        var globalSettings = Make("EffectGlobalSettings").AddComponent<EffectGlobalSettings>();
        globalSettings.isOverrideBlackWhiteFlash = true;
        globalSettings.blackWhiteFlashSettings = new EffectGlobalSettings.BlackWhiteFlashSettings(0.8f, 0.3f, 0.4f, 0.6f, 0.5f, 2f);
        // It is disabled before the first frame, so the loop calls its Awake but not its OnEnable;
        // enabling it near the end runs OnEnable at once, with no frame needed.
        globalSettings.enabled = false;

        var track = new PostProcessTrackAsset();
        // CreateClip wraps a new BlackWhiteFlashClipAsset, and the lines below replace its
        // trackBehaviour with one that carries these settings.
        var clip = track.CreateClip<BlackWhiteFlashClipAsset>();
        // The clip is live while the director's clock is at least 0.5 s and below 1.5 s, so it is
        // live at the 1.00 s report and has ended by the 2.00 s one.
        clip.start = 0.5;
        clip.duration = 1;
        var flashSettings = new BlackWhiteFlashTrackBehaviour.BlackWhiteFlashSettings(0, 0.5f, 0.3f, 0.7f);
        // With multiplier 1 on a 0-to-1 curve, extent follows the curve's value itself.
        flashSettings.extent = new ParticleSystem.MinMaxCurve(1, new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)));
        ((BlackWhiteFlashClipAsset)clip.asset).trackBehaviour = new BlackWhiteFlashTrackBehaviour { settings = flashSettings };
        // The director builds the clip playables in its Start during the first frame, then
        // advances its own clock by 0.25 s in each Update.
        Make("Timeline").AddComponent<PlayableDirector>().playableAsset = track;

        Run(1);
        // The first frame runs Awake, OnEnable and Start for everything while the camera is still
        // unturned, so this turn applies only to the three frames that follow.
        camera.transform.rotation = Quaternion.Euler(0, 90, 0);
        Run(3);
        Console.WriteLine($"J11 timeline at {Time.time:F2} s, clip 0.5-1.5 s: {Flash(flash)}");
        Console.WriteLine($"J1 PullToCamera, parent (0, 0, 10), camera (0, 0, -10), rate 0.25: {pull.transform.position}");
        Console.WriteLine($"J2 BillBoard, camera turned 90 deg: {billboard.transform.rotation}");
        Console.WriteLine($"J3 KeepRotating, 1 s at 90 deg/s: {rotating.transform.rotation}");
        Console.WriteLine($"J4 ClearRotation, camera turned 90 deg: mesh at 45 deg turns to {clearMesh.transform.rotation}");
        Console.WriteLine($"J5 EffectMirror, root scale x -1: {Side(mirror.material)}");
        // This restores the root's scale and runs one frame so the x 1 reading reflects it;
        // Time.time becomes 1.25 s.
        mirrorRoot.transform.localScale = Vector3.one;
        Run(1);
        Console.WriteLine($"J5 EffectMirror, root scale x 1: {Side(mirror.material)}");
        Console.WriteLine($"J6 SetPositionToShader, mesh mode, parent turned 90 deg: _invWorldMat rows 0-2 {Rows(meshParticles.material.GetMatrix("_invWorldMat"))}");
        Console.WriteLine($"J7 SetTimeToShader: _particleTime {timeParticles.material.GetFloat("_particleTime"):F2}");
        // Five frames of 0.25 s have passed by now, which is 1.25 s of a 1 s period.
        Console.Write($"J8 VertexAnimation, 5 frames of a 1 s period: _offset {skin.sharedMaterial.GetFloat("_offset"):F3}");
        // reset() and play() are called directly between reads, with no frame in between, so each
        // value is only what that call writes.
        animation.reset();
        Console.Write($", reset(): {skin.sharedMaterial.GetFloat("_offset"):F3}");
        animation.play();
        Console.WriteLine($", play(): {skin.sharedMaterial.GetFloat("_offset"):F3}");
        events.StartDissolve();
        events.StartLightShift();
        // Here material hands back the renderer's own copy; on first use it creates that copy from
        // sharedMaterial and makes the copy the sharedMaterial as well.
        var bodyMat = body.material;
        Console.WriteLine($"J9 StartDissolve, StartLightShift at scale x -1: _StartDissolve {bodyMat.IsKeywordEnabled("_StartDissolve")}, _DissolveSpeed {bodyMat.GetFloat(IDs._DissolveSpeed)}, _FakeLightDir {bodyMat.GetVector(IDs._FakeLightDir)}");
        events.StopLightShift();
        events.StopDissolve();
        Console.Write($"J9 StopLightShift, StopDissolve: _StartDissolve {bodyMat.IsKeywordEnabled("_StartDissolve")}, _FakeLightDir {bodyMat.GetVector(IDs._FakeLightDir)}");
        events.ResetMat();
        Console.WriteLine($", ResetMat: {bodyMat.GetVector(IDs._FakeLightDir)}");
        // Three more frames bring Time.time and the director's clock to 2.00 s, past the clip's
        // end at 1.5 s.
        Run(3);
        Console.WriteLine($"J11 timeline at {Time.time:F2} s: {Flash(flash)}");
        // No frame runs between these toggles, so each line shows only what OnEnable or OnDisable
        // changed.
        globalSettings.enabled = true;
        Console.WriteLine($"J10 EffectGlobalSettings enabled: {Flash(flash)}");
        globalSettings.enabled = false;
        Console.WriteLine($"J10 EffectGlobalSettings disabled: {Flash(flash)}");
    }
}
