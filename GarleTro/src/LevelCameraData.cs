/*
 * Per-level camera setup: the ordered camera objects and the follow camera's sphere center and
 * distance.
 */
using UnityEngine;

public class LevelCameraData : MonoBehaviour
{
    public GameObject[] cameraOrder;
    public Vector3 followCamSphereCenter = new Vector3(0.0f, -220.0f, 0.0f);
    public float followCamSphereDistance = 450.0f;
}
