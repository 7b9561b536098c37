/*
 * Places the hoop in Awake. The mobile flag is forced to false just before the test, so the
 * desktop branch runs and attaches the hoop to the camera under HoopPosition.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlatformInitializer : MonoBehaviour
{
	public RuntimePlatform[] serverPlatformArray;

    void Awake()
    {
        List<RuntimePlatform> serverPlatformList = new List<RuntimePlatform>(serverPlatformArray);

        //Force no mobile version
        Globals.isMobile = false;
        

        Transform hoopTransform = GameObject.FindWithTag("Hoop").transform;
        if (Globals.isMobile)
        {
            Debug.Log("ShaderLODMAX=" + Shader.globalMaximumLOD);
            Shader.globalMaximumLOD = 200;
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            Instantiate(Resources.Load("MobileCamera"));

            hoopTransform.SetParent(GameObject.Find("HoopPosition").transform, false);
            hoopTransform.localPosition = new Vector3(0.0f, -1.0f, 2.2f);

            hoopTransform.FindChild("HoopBackboard").GetComponent<Renderer>().enabled = true;
        }
        else   //for Desktop version
        {
            GameObject oculusCamera = GameObject.Find("HoopPosition/Camera");
            // Keeping world position, then setting the local pose, leaves the hoop 1.1 units ahead
            // of and 0.5 below the camera. It faces the camera's way and follows it.
            hoopTransform.SetParent(oculusCamera.transform, true);
            hoopTransform.localPosition = new Vector3(0.0f, -0.5f, 1.1f);
            hoopTransform.localRotation = Quaternion.identity;
        }
    }
}
