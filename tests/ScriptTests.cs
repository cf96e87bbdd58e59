/*
 * Drives the scene scripts through the stub's PlayerLoop and checks what they change: cameras, the
 * tracer's motion, the substance inputs and label, DynamicGI and the probe. Each test builds
 * objects with the helpers below, plays frames of chosen length and keys, then asserts on what the
 * stub records. Creation order matters, because Frame calls scripts in the order their objects
 * were made.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The scripts share the engine's static state, so all tests stay in this one class.
public class ScriptTests
{
    public ScriptTests()
    {
        // xUnit makes a new instance for each test, so this reset runs before every test and
        // nothing from an earlier test remains.
        PlayerLoop.Clear();
    }

    static GameObject[] Cameras(params bool[] active)
    {
        GameObject[] cameras = new GameObject[active.Length];
        for(int i = 0; i < active.Length; i++)
        {
            cameras[i] = new GameObject("Camera " + i);
            cameras[i].SetActive(active[i]);
        }
        new GameObject("Cameras").AddComponent<CameraManager>().cameras.AddRange(cameras);
        return cameras;
    }

    static bool[] Active(GameObject[] cameras) => cameras.Select(c => c.activeSelf).ToArray();

    static GameObject Tracer()
    {
        GameObject tracer = new GameObject("Tracer");
        tracer.tag = "Player";
        tracer.AddComponent<TracerController>();
        return tracer;
    }

    static DynamicMaterial Grid(ProceduralMaterial substance)
    {
        GameObject grid = new GameObject("Grid");
        // The substance goes in the second materials slot, after a plain Material; Grid(null)
        // leaves that slot null.
        grid.AddComponent<MeshRenderer>().materials = new Material[] { new Material(), substance };
        return grid.AddComponent<DynamicMaterial>();
    }

    static ReflectionProbe Probe(bool everyFrame)
    {
        GameObject probe = new GameObject("Probe");
        probe.AddComponent<ReflectionProbe>();
        probe.AddComponent<UpdateProbe>().everyFrame = everyFrame;
        return probe.GetComponent<ReflectionProbe>();
    }

    [Fact]
    public void NumberKeySwitchesCamera()
    {
        GameObject[] cameras = Cameras(true, false, false);
        PlayerLoop.Frame(0.1f, KeyCode.Alpha2);
        Assert.Equal(new[] { false, true, false }, Active(cameras));
    }

    [Fact]
    public void KeysMapToCamerasClampedToTheList()
    {
        GameObject[] cameras = Cameras(true, false, false);
        // Alpha0 is expected to select the last camera, index 2, and Keypad2 to act like Alpha2;
        // with Alpha3 and Alpha1 both down, the first camera is expected to end active.
        PlayerLoop.Frame(0.1f, KeyCode.Alpha0);
        Assert.Equal(new[] { false, false, true }, Active(cameras));
        PlayerLoop.Frame(0.1f, KeyCode.Keypad2);
        Assert.Equal(new[] { false, true, false }, Active(cameras));
        PlayerLoop.Frame(0.1f, KeyCode.Alpha3, KeyCode.Alpha1);
        Assert.Equal(new[] { true, false, false }, Active(cameras));
    }

    [Fact]
    public void AwakeKeepsTheFirstActiveCameraOrActivatesTheFirst()
    {
        // With cameras 1 and 2 both on, only camera 1 is expected to stay on; with none on, camera
        // 0 is switched on.
        GameObject[] kept = Cameras(false, true, true);
        GameObject[] activated = Cameras(false, false, false);
        PlayerLoop.Frame(0.1f);
        Assert.Equal(new[] { false, true, false }, Active(kept));
        Assert.Equal(new[] { true, false, false }, Active(activated));
    }

    [Fact]
    public void TracerRunsForwardAndTurnsRight()
    {
        GameObject tracer = Tracer();
        // Velocity is applied before scripts run, so frame 1 leaves the tracer at the origin, and
        // the asserts imply velocity (0, 0, 5) after it; frame 2 moves it to (0, 0, 0.5) and the
        // right turn sets (5, 0, 0); frame 3 moves it 0.5 on x.
        PlayerLoop.Frame(0.1f);
        PlayerLoop.Frame(0.1f, KeyCode.RightArrow);
        PlayerLoop.Frame(0.1f);
        Assert.Equal("(0.5, 0.0, 0.5)", tracer.transform.position.ToString());
        Assert.Equal("(5.0, 0.0, 0.0)", tracer.GetComponent<Rigidbody>().velocity.ToString());
    }

    [Fact]
    public void TracerTurnsLeftAndOncePerFrame()
    {
        Rigidbody body = Tracer().GetComponent<Rigidbody>();
        // A left turn from yaw 0 gives forward (-1, 0, 0) times 5; with both arrows next frame,
        // (0, 0, -5) means one more left turn to yaw -180 and no right turn.
        PlayerLoop.Frame(0.1f, KeyCode.LeftArrow);
        Assert.Equal("(-5.0, 0.0, 0.0)", body.velocity.ToString());
        PlayerLoop.Frame(0.1f, KeyCode.RightArrow, KeyCode.LeftArrow);
        Assert.Equal("(0.0, 0.0, -5.0)", body.velocity.ToString());
    }

    [Fact]
    public void SubstanceFollowsThePlayer()
    {
        Tracer();
        ProceduralMaterial substance = new ProceduralMaterial();
        Grid(substance).doDebug = true;
        // The tracer has not moved in this first frame, and the label expects the origin to sit
        // mid-box, 0.5 on x and z.
        PlayerLoop.Frame(0.1f);
        Assert.Equal("RGBA(0.094, 0.200, 0.394, 1.000)", substance.inputs["planeColor"].ToString());
        Assert.Equal("RGBA(0.500, 0.731, 0.500, 1.000)", substance.inputs["gridColor"].ToString());
        Assert.Equal(0.11f, (float)substance.inputs["gridWidth"], 5);
        Assert.Equal(1, substance.rebuildCount);
        Assert.Equal("Normalized Pos: (0.5, 0.0, 0.5)", Assert.Single(GUI.labels));
    }

    [Fact]
    public void SubstanceKeepsEndValuesOutsideTheBox()
    {
        GameObject player = new GameObject("Player");
        // Far outside the box on x and z, so every input is expected at its max end; the player is
        // assigned directly, with no tracer in the scene.
        player.transform.position = new Vector3(150, 0, 300);
        ProceduralMaterial substance = new ProceduralMaterial();
        DynamicMaterial dynamic = Grid(substance);
        dynamic.player = player.transform;
        PlayerLoop.Frame(0.1f);
        Assert.Equal(dynamic.planeColorMax, substance.inputs["planeColor"]);
        Assert.Equal(dynamic.gridColorMax, substance.inputs["gridColor"]);
        Assert.Equal(0.21f, (float)substance.inputs["gridWidth"], 5);
    }

    [Fact]
    public void SubstanceUpdatesEveryFrameOrOnTheTimedLoop()
    {
        Tracer();
        ProceduralMaterial timed = new ProceduralMaterial();
        ProceduralMaterial everyFrame = new ProceduralMaterial();
        Grid(timed);
        Grid(everyFrame).everyFrame = true;
        PlayerLoop.Frame(0.1f);
        // Time reaches 1.05 s here and 1.15 s next frame: the timed material rebuilds once at
        // first and again only in the third frame.
        PlayerLoop.Frame(0.95f);
        Assert.Equal(1, timed.rebuildCount);
        Assert.Equal(2, everyFrame.rebuildCount);
        PlayerLoop.Frame(0.1f);
        Assert.Equal(2, timed.rebuildCount);
        Assert.Equal(3, everyFrame.rebuildCount);
    }

    [Fact]
    public void RebuildIsSkippedWhileProcessingUnlessImmediate()
    {
        Tracer();
        ProceduralMaterial substance = new ProceduralMaterial();
        DynamicMaterial dynamic = Grid(substance);
        PlayerLoop.Frame(0.1f);
        // Still frame 1, so that frame's rebuild leaves isProcessing true and a plain call is
        // expected to skip; with rebuildImmediately set it is expected to rebuild anyway.
        dynamic.UpdateMaterial();
        Assert.Equal(1, substance.rebuildCount);
        dynamic.rebuildImmediately = true;
        dynamic.UpdateMaterial();
        Assert.Equal(2, substance.rebuildCount);
    }

    [Fact]
    public void SubstanceIsDisabledWithoutPlayerOrDynamicSubstance()
    {
        DynamicMaterial noPlayer = Grid(new ProceduralMaterial());
        // noPlayer meets its first frame before any tracer exists and is expected to stay disabled
        // after one appears.
        PlayerLoop.Frame(0.1f);
        Tracer();
        DynamicMaterial noSubstance = Grid(null);
        ProceduralMaterial baked = new ProceduralMaterial();
        baked.loadingBehavior = ProceduralLoadingBehavior.BakeAndDiscard;
        DynamicMaterial bakedDynamic = Grid(baked);
        PlayerLoop.Frame(0.1f);
        Assert.False(noPlayer.enabled);
        Assert.False(noSubstance.enabled);
        Assert.False(bakedDynamic.enabled);
        Assert.Equal(0, baked.rebuildCount);
    }

    [Fact]
    public void GlowRefreshesEmissiveGI()
    {
        MeshRenderer renderer = new GameObject("Glow").AddComponent<UpdateMaterials>().GetComponent<MeshRenderer>();
        PlayerLoop.Frame(0.1f);
        Assert.True(DynamicGI.synchronousMode);
        Assert.Equal(Color.red, DynamicGI.emissiveColors[renderer]);
        Assert.Equal(1, DynamicGI.updateCounts[renderer]);
    }

    [Fact]
    public void GlowRefreshIsSkippedWhileDisabled()
    {
        UpdateMaterials glow = new GameObject("Glow").AddComponent<UpdateMaterials>();
        PlayerLoop.Frame(0.1f);
        glow.enabled = false;
        // While disabled, Update is skipped but coroutines still resume; a 1 s frame is expected
        // to add no GI update, and the next one after enabling adds one.
        PlayerLoop.Frame(1f);
        Assert.Equal(1, DynamicGI.updateCounts[glow.GetComponent<MeshRenderer>()]);
        glow.enabled = true;
        PlayerLoop.Frame(1f);
        Assert.Equal(2, DynamicGI.updateCounts[glow.GetComponent<MeshRenderer>()]);
    }

    [Fact]
    public void ProbeRendersEveryFrameOrOnTheTimedLoop()
    {
        ReflectionProbe everyFrame = Probe(true);
        ReflectionProbe timed = Probe(false);
        PlayerLoop.Frame(0.1f);
        PlayerLoop.Frame(0.1f);
        Assert.Equal(2, everyFrame.renderCount);
        Assert.Equal(1, timed.renderCount);
        // Time is 0.2 s after two frames and 0.35 s after this one, so the timed probe's second
        // render falls after 0.2 s and by 0.35 s.
        PlayerLoop.Frame(0.15f);
        Assert.Equal(3, everyFrame.renderCount);
        Assert.Equal(2, timed.renderCount);
    }
}
