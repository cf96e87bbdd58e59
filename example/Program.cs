// Plays the engine's part: builds one scene with the five scripts, then plays a frame of 0.1 s for
// each line of standard input, pressing the KeyCode names on the line, and prints what the scripts changed.
using System;
using System.Linq;
using UnityEngine;

GameObject[] cameras = { new GameObject("Top Camera"), new GameObject("Chase Camera"), new GameObject("Side Camera") };
cameras[1].SetActive(false);
cameras[2].SetActive(false);
new GameObject("Cameras").AddComponent<CameraManager>().cameras.AddRange(cameras);

GameObject tracer = new GameObject("Tracer");
tracer.tag = "Player";
tracer.AddComponent<TracerController>();

GameObject grid = new GameObject("Grid");
ProceduralMaterial substance = new ProceduralMaterial();
grid.AddComponent<MeshRenderer>().materials = new Material[] { new Material(), substance };
grid.AddComponent<DynamicMaterial>().doDebug = true;

MeshRenderer glow = new GameObject("Glow").AddComponent<UpdateMaterials>().GetComponent<MeshRenderer>();

GameObject probeObject = new GameObject("Probe");
ReflectionProbe probe = probeObject.AddComponent<ReflectionProbe>();
probeObject.AddComponent<UpdateProbe>();

string line;
while((line = Console.ReadLine()) != null)
{
    PlayerLoop.Frame(0.1f, line.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(Enum.Parse<KeyCode>).ToArray());
    Console.WriteLine($"time {PlayerLoop.time:F1} s, camera: {cameras.First(c => c.activeSelf).name}");
    Console.WriteLine($"  tracer: position {tracer.transform.position}, velocity {tracer.GetComponent<Rigidbody>().velocity}");
    Console.WriteLine($"  substance: planeColor {substance.inputs["planeColor"]}, gridColor {substance.inputs["gridColor"]}, gridWidth {substance.inputs["gridWidth"]:F3}, rebuilds {substance.rebuildCount}");
    Console.WriteLine($"  label: {string.Join(" ", GUI.labels)}");
    Console.WriteLine($"  glow: emissive {DynamicGI.emissiveColors[glow]}, GI updates {DynamicGI.updateCounts[glow]}; probe renders {probe.renderCount}");
}
