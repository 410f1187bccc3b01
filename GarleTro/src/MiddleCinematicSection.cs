/*
 * Serializable pair of a camera mode and an animation clip.
 */
using UnityEngine;

[System.Serializable]
public class MiddleCinematicSection
{
    public BaseCameraMode midCamera;
    public AnimationClip critterAnim;
}
