/*
 * Keeps one camera from the list active and lets number keys pick it. Awake keeps the first camera
 * that is already active and deactivates every later one, or turns on the first camera when none
 * is active. Each frame, Update maps keys 1–9 on the top row or keypad to indexes 0–8 and key 0 to
 * index 9. SwitchCamera then deactivates the tracked camera, activates the chosen one and tracks
 * it.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraManager : MonoBehaviour
{
    /// <summary>
    /// Only this camera is deactivated on a switch, so it must be the one that is actually on; it
    /// stays null until Awake finds an active camera or switches to one.
    /// </summary>
    private GameObject currentActiveCamera = null;
    public List<GameObject> cameras = new List<GameObject>();

    void Awake()
    {
        bool foundFirstActiveCamera = false;
        foreach(GameObject camera in cameras)
        {
            // Cameras before the first active one were already inactive, so after this loop only
            // the tracked camera stays on.
            if(foundFirstActiveCamera)
            {
                camera.SetActive(false);
            }

            // Once a camera has been found, later active cameras are turned off above instead of
            // being tracked here.
            if(!foundFirstActiveCamera && camera.activeSelf)
            {
                currentActiveCamera = camera;
                foundFirstActiveCamera = true;
            }
        }

        //When no cameras are active, activate the first one
        if(!foundFirstActiveCamera)
        {
            SwitchCamera(0);
        }
    }

    void Update()
    {
        //We use two checks, one for the standard row and one for the keypad
        if(Input.GetKeyDown(KeyCode.Alpha1) || Input.GetKeyDown(KeyCode.Keypad1))
        {
            SwitchCamera(0);
        }
        else if(Input.GetKeyDown(KeyCode.Alpha2) || Input.GetKeyDown(KeyCode.Keypad2))
        {
            SwitchCamera(1);
        }
        else if(Input.GetKeyDown(KeyCode.Alpha3) || Input.GetKeyDown(KeyCode.Keypad3))
        {
            SwitchCamera(2);
        }
        else if(Input.GetKeyDown(KeyCode.Alpha4) || Input.GetKeyDown(KeyCode.Keypad4))
        {
            SwitchCamera(3);
        }
        else if(Input.GetKeyDown(KeyCode.Alpha5) || Input.GetKeyDown(KeyCode.Keypad5))
        {
            SwitchCamera(4);
        }
        else if(Input.GetKeyDown(KeyCode.Alpha6) || Input.GetKeyDown(KeyCode.Keypad6))
        {
            SwitchCamera(5);
        }
        else if(Input.GetKeyDown(KeyCode.Alpha7) || Input.GetKeyDown(KeyCode.Keypad7))
        {
            SwitchCamera(6);
        }
        else if(Input.GetKeyDown(KeyCode.Alpha8) || Input.GetKeyDown(KeyCode.Keypad8))
        {
            SwitchCamera(7);
        }
        else if(Input.GetKeyDown(KeyCode.Alpha9) || Input.GetKeyDown(KeyCode.Keypad9))
        {
            SwitchCamera(8);
        }
        else if(Input.GetKeyDown(KeyCode.Alpha0) || Input.GetKeyDown(KeyCode.Keypad0))
        {
            SwitchCamera(9);
        }
    }

    /// <summary>
    /// Indexes past the end of the list fall back to the last camera: with three cameras, key 7
    /// passes 6, and Clamp(6, 0, 2) gives 2.
    /// </summary>
    void SwitchCamera(int newCameraId)
    {
        //Make sure index is always valid
        newCameraId = Mathf.Clamp(newCameraId, 0, cameras.Count - 1);

        //This disables currently active but doesn't delete the object
        if(currentActiveCamera != null)
        {
            currentActiveCamera.SetActive(false);
        }

        //Enable the camera specified by the new index
        cameras[newCameraId].SetActive(true);
        currentActiveCamera = cameras[newCameraId];
    }
}
