/*
 * While the component is enabled, refreshes this renderer's global-illumination material data and
 * sets its emissive color at updateFrequencyHz.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class UpdateMaterials : MonoBehaviour
{
    private MeshRenderer myRenderer;
    [Range(0.1f, 60)]
    public float updateFrequencyHz = 1;
    public Color color = Color.red;

    void Awake()
    {
        myRenderer = GetComponent<MeshRenderer>();
        StartCoroutine(UpdateLoop());
        // This is a static setting, so it affects every DynamicGI update, not just this
        // renderer's.
        DynamicGI.synchronousMode = true;
    }

    IEnumerator UpdateLoop()
    {
        while(true)
        {
            if(enabled)
            {
                // Coroutines keep running while the component is disabled, hence the check above.
                DynamicGI.UpdateMaterials(myRenderer);
                DynamicGI.SetEmissive(myRenderer, color);
            }

            yield return new WaitForSeconds(1/updateFrequencyHz);
        }
    }

}
