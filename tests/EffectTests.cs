/*
 * Drives each effect component through a few fixed 0.25 s frames of a scene built with the
 * SceneTest helpers, then checks what it leaves on transforms and materials. The checked results
 * are positions pulled toward the camera, rotations copied from or held against the camera, cull
 * values and keywords for mirroring, matrices and times written into shader properties, and
 * material values driven by curves or by event calls. Each test builds its objects, calls Run,
 * then reads results through Near or through Assert with four-decimal precision.
 */
using UnityEngine;
using Xunit;
using IDs = BattleEffectAnimEvents.ShaderIDs;

public class EffectTests : SceneTest
{
    /// <summary>
    /// H is sin 45° = cos 45°, so (0, H, 0, H) is a 90° turn about Y, the value Quaternion.Euler(0,
    /// 90, 0) yields.
    /// </summary>
    const float H = 0.70711f;

    [Fact]
    public void PullToCameraKeepsTheObjectAtPullRateFromParentToCamera()
    {
        MakeCamera(new Vector3(4, 0, -10), Quaternion.identity);
        var parent = Make("Parent");
        parent.transform.position = new Vector3(0, 0, 10);
        var pull = Make("Pull", parent.transform).AddComponent<PullToCamera>();
        pull.PullRate = 0.25f;
        Run(1);
        // The expected point is the parent plus PullRate times the way to the camera: (0,0,10) +
        // 0.25 × ((4,0,−10) − (0,0,10)) = (0,0,10) + (1,0,−5) = (1,0,5).
        Near(new Vector3(1, 0, 5), pull.transform.position);
    }

    [Fact]
    public void BillBoardTakesTheCameraRotation()
    {
        MakeCamera(Vector3.zero, Quaternion.Euler(0, 90, 0));
        var billboard = Make("BillBoard").AddComponent<BillBoard>();
        Run(1);
        Near(new Quaternion(0, H, 0, H), billboard.transform.rotation);
    }

    [Fact]
    public void KeepRotatingTurnsAboutItsLocalAxis()
    {
        var parent = Make("Parent");
        parent.transform.rotation = Quaternion.Euler(90, 0, 0);
        var rotating = Make("Rotating", parent.transform).AddComponent<KeepRotating>();
        Run(1);
        // The expected value is a −90° turn about Y, read from localRotation so the parent's 90°
        // tilt about X does not enter it.
        Near(new Quaternion(0, -H, 0, H), rotating.transform.localRotation);
    }

    [Fact]
    public void ClearRotationKeepsMeshesAndParticleSystemsFixedToTheCameraFromItsFirstFrame()
    {
        var mesh = Make("Mesh");
        mesh.AddComponent<MeshRenderer>();
        mesh.transform.rotation = Quaternion.Euler(0, 45, 0);
        mesh.AddComponent<ClearRotation>();
        var system = Particles("Effect");
        system.gameObject.AddComponent<ClearRotation>();
        var child = Particles("Child", system.transform);
        child.transform.localRotation = Quaternion.Euler(0, 0, 90);
        // The first frame runs with no camera in the scene; the camera appears before the second
        // frame and turns from 90° to 180° about Y before the third.
        Run(1);
        var camera = MakeCamera(Vector3.zero, Quaternion.Euler(0, 90, 0));
        Run(1);
        camera.transform.rotation = Quaternion.Euler(0, 180, 0);
        Run(1);
        // Each expectation is the starting rotation turned by the camera's later 90°. The mesh
        // goes from 45° to 135°, (0, 0.92388, 0, 0.38268), and the system from 0° to 90°. The
        // child, which has no ClearRotation of its own, ends at that 90° about Y times its own
        // local 90° about Z, which is (0.5, 0.5, 0.5, 0.5).
        Near(new Quaternion(0, 0.92388f, 0, 0.38268f), mesh.transform.rotation);
        Near(new Quaternion(0, H, 0, H), system.transform.rotation);
        Near(new Quaternion(0.5f, 0.5f, 0.5f, 0.5f), child.transform.rotation);
    }

    /// <summary>
    /// The cull values follow UnityEngine.Rendering.CullMode (Front = 1, Back = 2); the back side
    /// swaps the two values and enables the _BackSide_ON keyword.
    /// </summary>
    static void AssertSide(bool back, Material mat)
    {
        Assert.Equal(back, mat.IsKeywordEnabled("_BackSide_ON"));
        Assert.Equal(back ? 2 : 1, mat.GetFloat("_FirstCull"));
        Assert.Equal(back ? 1 : 2, mat.GetFloat("_SecondCull"));
    }

    [Fact]
    public void EffectMirrorFollowsTheMirroringOfItsRootOrARequest()
    {
        var root = Make("Root");
        root.transform.localScale = new Vector3(-1, 1, 1);
        var renderer = Particles("Effect", root.transform);
        renderer.gameObject.AddComponent<EffectMirror>().rootTransform = root.transform;
        var unrooted = Particles("Unrooted");
        unrooted.gameObject.AddComponent<EffectMirror>();
        // The root's x scale of −1 is the mirroring the rooted effect should follow; the unrooted
        // effect has no root to read.
        Run(1);
        AssertSide(true, renderer.material);
        root.transform.localScale = Vector3.one;
        Run(1);
        AssertSide(false, renderer.material);
        // The unrooted renderer's shared material is expected to stay unwritten, so _FirstCull
        // reads 0 until OnSetMaterialMirror(true) is called on it directly.
        Assert.Equal(0, unrooted.sharedMaterial.GetFloat("_FirstCull"));
        unrooted.GetComponent<EffectMirror>().OnSetMaterialMirror(true);
        AssertSide(true, unrooted.material);
    }

    /// <summary>
    /// Builds a playing particle system in mesh render mode, one unit along the parent's local Z,
    /// with SetPositionToShader attached; a null parent makes it a scene root.
    /// </summary>
    ParticleSystemRenderer MeshParticles(Transform parent)
    {
        var renderer = Particles("Mesh", parent);
        renderer.transform.localPosition = new Vector3(0, 0, 1);
        renderer.renderMode = ParticleSystemRenderMode.Mesh;
        renderer.gameObject.AddComponent<SetPositionToShader>();
        return renderer;
    }

    [Fact]
    public void SetPositionToShaderWritesTheInverseWorldMatrixOfItsModeWhilePlaying()
    {
        MakeCamera(Vector3.zero, Quaternion.Euler(0, 90, 0));
        var plainParent = Make("Parent");
        plainParent.transform.rotation = Quaternion.Euler(0, 90, 0);
        var underPlain = MeshParticles(plainParent.transform);
        var particleParent = Particles("Particle Parent");
        particleParent.transform.rotation = Quaternion.Euler(0, 90, 0);
        var underParticles = MeshParticles(particleParent.transform);
        var flipped = Particles("Flipped");
        flipped.transform.position = new Vector3(3, 1, 2);
        flipped.gameObject.AddComponent<SetPositionToShader>().isFlip = true;
        var stopped = MeshParticles(null);
        stopped.GetComponent<ParticleSystem>().Stop();
        Run(1);
        // Each array holds the top three rows of the expected _invWorldMat, row by row, as Near
        // reads them; the stopped system's matrix is expected to read all zero.
        Near(new float[] { 0, 0, -1, 1, 0, 1, 0, 0, 1, 0, 0, -1 }, underPlain.material.GetMatrix("_invWorldMat"));
        Near(new float[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0 }, underParticles.material.GetMatrix("_invWorldMat"));
        Near(new float[] { -1, 0, 0, -4, 0, 1, 0, 0, 0, 0, 1, 0 }, flipped.material.GetMatrix("_invWorldMat"));
        Near(new float[12], stopped.material.GetMatrix("_invWorldMat"));
    }

    [Fact]
    public void SetTimeToShaderWritesTheParticleTimeUntilStopped()
    {
        var renderer = Particles("Effect");
        renderer.gameObject.AddComponent<SetTimeToShader>();
        Run(3);
        // Three 0.25 s frames are expected to give a particle time of 0.5, and that value must
        // stay unchanged once the system is stopped.
        Assert.Equal(0.5f, renderer.material.GetFloat("_particleTime"));
        renderer.GetComponent<ParticleSystem>().Stop();
        Run(1);
        Assert.Equal(0.5f, renderer.material.GetFloat("_particleTime"));
    }

    [Theory]
    [InlineData(false, 1f)]
    [InlineData(true, 0.15625f)]
    public void VertexAnimationPlaysFrameOverTimeIntoACopyOfItsShadersMaterial(bool loop, float afterFiveFrames)
    {
        var shared = new Material(Shader.Find("Lorvelix/Character/VertexScale"));
        var other = new Material(Shader.Find("Custom/Other"));
        var root = Make("Character");
        var skin = Make("Body", root.transform).AddComponent<SkinnedMeshRenderer>();
        skin.sharedMaterial = shared;
        Make("Cloth", root.transform).AddComponent<SkinnedMeshRenderer>().sharedMaterial = other;
        var animation = root.AddComponent<VertexAnimation>();
        animation.FrameOverTime = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        animation.period = 1;
        animation.PlayOnAwake = true;
        animation.loop = loop;
        Run(2);
        // The Body renderer, whose shader matches, is expected to get a new material copy. Cloth
        // uses another shader, and its material must keep _offset at 0.
        Assert.NotSame(shared, skin.sharedMaterial);
        // Two frames make 0.5 s of a 1 s period. The curve from 0 to 1 with flat tangents gives
        // 0.5² × (3 − 2 × 0.5) = 0.5 there.
        Assert.Equal(0.5f, skin.sharedMaterial.GetFloat("_offset"), 4);
        Run(3);
        // After five frames, 1.25 s have passed. Without loop the curve is past its last key and
        // gives 1. With loop the time wraps to 0.25 s, and the curve gives 0.25² × (3 − 2 × 0.25)
        // = 0.15625.
        Assert.Equal(afterFiveFrames, skin.sharedMaterial.GetFloat("_offset"), 4);
        animation.reset();
        Assert.Equal(0, skin.sharedMaterial.GetFloat("_offset"));
        Assert.Equal(0, other.GetFloat("_offset"));
    }

    [Fact]
    public void BattleEffectAnimEventsDriveTheirShadersMaterialsOnly()
    {
        var character = Make("Character");
        character.transform.localScale = new Vector3(-1, 1, 1);
        var body = Make("Body", character.transform).AddComponent<MeshRenderer>();
        body.sharedMaterial = new Material(Shader.Find("Custom/CarToonRender"));
        body.sharedMaterial.SetVector(IDs._FakeLightDir, new Vector4(0.2f, 0.4f, 0, 0));
        var effect = Particles("Effect", character.transform, "Custom/CarToonRender");
        var weapon = Make("Weapon", character.transform).AddComponent<MeshRenderer>();
        weapon.sharedMaterial = new Material(Shader.Find("Custom/Other"));
        var events = character.AddComponent<BattleEffectAnimEvents>();
        events.lightAngle = new Vector2(1, 0.5f);
        events.dissolveSpeed = 2;
        Run(1);
        events.StartDissolve();
        events.StartLightShift();
        var mat = body.material;
        Assert.True(mat.IsKeywordEnabled("_StartDissolve"));
        Assert.Equal(2, mat.GetFloat(IDs._DissolveSpeed));
        // The character is mirrored in x, and each light direction read back has its y sign
        // flipped. The lightAngle (1, 0.5) becomes (1, −0.5), StopLightShift gives the original
        // (0.2, 0.4) as (0.2, −0.4), and only ResetMat restores the unflipped original.
        Assert.Equal(new Vector4(1, -0.5f, 0, 0), mat.GetVector(IDs._FakeLightDir));
        // The particle effect shares the body's shader and the weapon uses another one; neither
        // material is expected to gain the keyword.
        Assert.False(effect.sharedMaterial.IsKeywordEnabled("_StartDissolve"));
        Assert.False(weapon.sharedMaterial.IsKeywordEnabled("_StartDissolve"));
        events.StopLightShift();
        Assert.Equal(new Vector4(0.2f, -0.4f, 0, 0), mat.GetVector(IDs._FakeLightDir));
        events.StopDissolve();
        Assert.False(mat.IsKeywordEnabled("_StartDissolve"));
        events.ResetMat();
        Assert.Equal(new Vector4(0.2f, 0.4f, 0, 0), mat.GetVector(IDs._FakeLightDir));
    }
}
