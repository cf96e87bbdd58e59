/*
 * Drives the colors and grid width of a procedural material from where the player stands inside
 * the box between minLocation and maxLocation. If they are not assigned, Awake finds the player by
 * tag and the material on the MeshRenderer. It disables the component if either is missing or if
 * the material is baked and discarded. UpdateMaterial runs either every frame from Update or at
 * updateFrequencyHz from a coroutine. It normalizes the player's position, blends the colors and
 * asks for a texture rebuild.
 */
using System.Collections;
using UnityEngine;

public class DynamicMaterial : MonoBehaviour
{
    public ProceduralMaterial substance;

    /// <summary>
    /// Sets how often the coroutine loop updates; the inspector range keeps the wait between about
    /// 0.017 and 10 seconds.
    /// </summary>
    [Range(0.1f, 60)]
    public float updateFrequencyHz = 1;
    public Transform player;
    public Vector3 minLocation = new Vector3(-100, 0, -100);
    public Vector3 maxLocation = new Vector3(100, 0, 100);

    public Color planeColorMin = new Color(0f, 0.03529412f, 0.3019608f);
    public Color planeColorMax = new Color(0.1882353f, 0.3647059f, 0.4862745f);
    public Color gridColorMin = new Color(1f, 0.4627451f, 0f);
    public Color gridColorMax = new Color(0f, 1f, 1f);

    public bool doDebug = false;
    /// <summary>
    /// When true, Update does the work each frame and the timed loop skips it, so the two paths do
    /// not both update.
    /// </summary>
    public bool everyFrame = false;
    public bool rebuildImmediately = false;

    public ProceduralProcessorUsage processorUsage = ProceduralProcessorUsage.One;

    /// <summary>
    /// Holds the unclamped value, so the debug label can show numbers outside 0–1 when the player
    /// leaves the box.
    /// </summary>
    private Vector3 debugValues;

    void Update()
    {
        if(everyFrame)
        {
            UpdateMaterial();
        }
    }

    public void UpdateMaterial()
    {
        //Calculate the normalized position of player in bounding box
        Vector3 normPos = CalculateNormalizedPosition();
        if(doDebug)
        {
            debugValues = normPos;
        }

        // X picks the plane color and Z the grid color; clamping gives a player outside the box
        // the end colors.
        float xNorm = Mathf.Clamp(normPos.x, 0, 1);
        float zNorm = Mathf.Clamp(normPos.z, 0, 1);
        Color planeColor = Color.Lerp(planeColorMin, planeColorMax, xNorm);
        Color gridColor = Color.Lerp(gridColorMin, gridColorMax, zNorm);
        // Width runs from 0.01 at the min corner to 0.21 at the max corner; xNorm 0.75 and zNorm
        // 0.25 average 0.5, which gives 0.5 * 0.2 + 0.01 = 0.11.
        float gridWidth = (xNorm + zNorm) / 2;
        gridWidth *= 0.2f;
        gridWidth += 0.01f;

        substance.SetProceduralColor("planeColor", planeColor);
        substance.SetProceduralColor("gridColor", gridColor);
        substance.SetProceduralFloat("gridWidth", gridWidth);

        if(rebuildImmediately)
        {
            substance.RebuildTexturesImmediately();
        }
        else
        {
            // An asynchronous rebuild is skipped while one is still running; the next update sends
            // the latest values.
            if(!substance.isProcessing)
            {
                substance.RebuildTextures();
            }
        }
    }

    void Awake()
    {
        CheckPlayer();
        CheckProceduralMaterial();

        // Either check may have disabled the component, and in that case the substance is not
        // configured.
        if(enabled)
        {
            ConfigureSubstanceForDynamicUpdates();
        }
    }

    void ConfigureSubstanceForDynamicUpdates()
    {
        // This is a static setting, so it applies to every procedural material.
        ProceduralMaterial.substanceProcessorUsage = processorUsage;

        substance.CacheProceduralProperty("glowAmount", true);
        substance.CacheProceduralProperty("glowSize", true);
        substance.CacheProceduralProperty("blurIntensity", true);
    }

    void CheckPlayer()
    {
        if(player == null)
        {
            //Try to automatically find it
            GameObject playerObj = GameObject.FindGameObjectWithTag("Player");
            if(playerObj == null)
            {
                Debug.LogWarningFormat(this, "DynamicMaterial of {0} needs to either have a player assigned or a player GameObject that is tagged with 'Player'", name);
                enabled = false;
                return;
            }
            player = playerObj.transform;
        }
    }

    void CheckProceduralMaterial()
    {
        if(!ProceduralMaterial.isSupported)
        {
            Debug.LogWarningFormat("Platform {0} or this device does not support procedural materials", Application.platform);
        }

        if(substance == null)
        {
            //Try to automatically find it
            MeshRenderer rend = GetComponent<MeshRenderer>();
            if(rend != null)
            {
                foreach(Material mat in rend.materials)
                {
                    if(mat is ProceduralMaterial)
                    {
                        substance = mat as ProceduralMaterial;
                        break;
                    }
                }
            }

            if(substance == null)
            {
                Debug.LogWarningFormat(this, "DynamicMaterial on {0} has no procedural material assigned => disabled!", name);
                enabled = false;
                return;
            }
        }

        if(substance.loadingBehavior == ProceduralLoadingBehavior.BakeAndDiscard)
        {
            Debug.LogWarningFormat(this, "Substance {0} is not configured for dynamic changes - do not use Bake and Discard!", substance.name);
            enabled = false;
            return;
        }
    }

    void Start()
    {
        StartCoroutine(UpdateMaterialLoop());
    }

    public IEnumerator UpdateMaterialLoop()
    {
        // Coroutines keep running while the component is disabled, so the enabled check pauses
        // updates without ending the loop.
        while(true)
        {
            if(enabled)
            {
                if(!everyFrame)
                {
                    UpdateMaterial();
                }
            }

            // At 4 Hz this waits 1 / 4 = 0.25 seconds.
            yield return new WaitForSeconds(1/updateFrequencyHz);
        }
    }

    void OnGUI()
    {
        if(doDebug)
        {
            GUI.Label(new Rect(10, 10, 200, 20), string.Format("Normalized Pos: {0}", debugValues));
        }
    }

    Vector3 CalculateNormalizedPosition()
    {
        // Divides the offset from the min corner by the box size on each axis: x = 50 in a box
        // from -100 to 100 gives 150 / 200 = 0.75.
        Vector3 normPos = player.position - minLocation;
        Vector3 boundsDim = maxLocation - minLocation;

        normPos.x = NormalizePos(normPos.x, boundsDim.x);
        normPos.y = NormalizePos(normPos.y, boundsDim.y);
        normPos.z = NormalizePos(normPos.z, boundsDim.z);

        return normPos;
    }

    float NormalizePos(float current, float max)
    {
        // An axis of zero size, such as Y in the default box, yields 0 and avoids a division by
        // zero.
        return max != 0 ? current / max : 0;
    }
}
