/*
 * Re-renders the ReflectionProbe on this object either every frame from Update or, when everyFrame
 * is false, from a coroutine at updateFrequencyHz.
 */
using System.Collections;
using UnityEngine;

public class UpdateProbe : MonoBehaviour
{
    private ReflectionProbe probe;
    public bool everyFrame = true;
    [Range(5, 60)]
    public float updateFrequencyHz = 5;

    void Awake()
    {
        probe = GetComponent<ReflectionProbe>();
        StartCoroutine(UpdateLoop());
    }

    void Update()
    {
        if(everyFrame)
        {
            probe.RenderProbe();
        }
    }

    IEnumerator UpdateLoop()
    {
        while(true)
        {
            if(!everyFrame && enabled)
            {
                probe.RenderProbe();
            }

            // The 5–60 range gives waits between 0.2 and about 0.017 seconds.
            yield return new WaitForSeconds(1/updateFrequencyHz);
        }
    }

}
