using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The go to script for all critter animations. While a clip plays, the critter follows it and the
/// sim does not swim it; GeneralSpeciesData.switchBehavior stops the clip.
/// </summary>
public class CritterAnimationBase : MonoBehaviour
{
    public List<AnimationClip> clips = new List<AnimationClip>();
    public AnimationClip currentClip = null;

    public void AddAnimation(AnimationClip clip)
    {
        if (clip != null && !clips.Contains(clip))
        {
            clips.Add(clip);
        }
    }

    public void PlayAnimation(AnimationClip clip, bool loop, bool queued)
    {
        AddAnimation(clip);
        currentClip = clip;
    }
}
