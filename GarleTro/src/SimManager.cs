using UnityEngine;

/// <summary>
/// Camera-target helpers over the sim: which critter the camera follows and which to follow next.
/// </summary>
public static class SimManager
{
    /// <summary>
    /// Seconds the sim has run since start, over all spheres.
    /// </summary>
    public static float realTimeRunningSim = 0.0f;

    public static CritterInfo GetCritterForCameraTarget()
    {
        if (SimInstance.Instance == null || CameraManager.currentTarget == null)
        {
            return null;
        }
        return SimInstance.Instance.GetCritterInfoForObject(CameraManager.currentTarget);
    }

    /// <summary>
    /// A random critter to follow, or null when there is none; skip_exiting leaves out critters
    /// that are leaving, only_unpurchased the variants the user owns.
    /// </summary>
    public static GameObject GetRandomCameraTarget(bool skip_exiting, bool only_unpurchased)
    {
        if (SimInstance.Instance == null) return null;
        int count = SimInstance.Instance.crittersInPopulation;
        if (count == 0) return null;
        int start = Random.Range(0, count);
        for (int i = 0; i < count; i++)
        {
            CritterInfo c = SimInstance.Instance.critters[(start + i) % count];
            if (IsTarget(c, skip_exiting) && (!only_unpurchased || !DatabaseManager.IsVariantOwned(c.dbVariantID, true)))
            {
                return c.critterObject;
            }
        }
        return null;
    }

    /// <summary>
    /// The critter step places after the current target in the population, or a random one when
    /// the target is not in it.
    /// </summary>
    public static GameObject IncrementCameraTarget(bool skip_exiting, int step)
    {
        if (SimInstance.Instance == null) return null;
        CritterInfo current = GetCritterForCameraTarget();
        if (current == null)
        {
            return GetRandomCameraTarget(skip_exiting, false);
        }
        int count = SimInstance.Instance.crittersInPopulation;
        int index = SimInstance.Instance.critters.IndexOf(current);
        for (int i = 1; i <= count; i++)
        {
            int next = ((index + step * i) % count + count) % count;
            CritterInfo c = SimInstance.Instance.critters[next];
            if (IsTarget(c, skip_exiting))
            {
                return c.critterObject;
            }
        }
        return null;
    }

    /// <summary>
    /// The critter nearest the real camera.
    /// </summary>
    public static GameObject GetClosestCameraTarget(bool skip_exiting)
    {
        if (SimInstance.Instance == null) return null;
        Vector3 cam = CameraManager.GetCurrentCameraTransform().position;
        GameObject closest = null;
        float best = float.MaxValue;
        foreach (CritterInfo c in SimInstance.Instance.critters)
        {
            if (!IsTarget(c, skip_exiting)) continue;
            float dist = (c.critterTransform.position - cam).sqrMagnitude;
            if (dist < best)
            {
                best = dist;
                closest = c.critterObject;
            }
        }
        return closest;
    }

    /// <summary>
    /// Places every name label afresh at its critter, as after a camera cut; fade_up also fades
    /// the labels in again.
    /// </summary>
    public static void ResetCritterNames(bool fade_up)
    {
        if (SimInstance.Instance == null) return;
        foreach (CritterInfo c in SimInstance.Instance.critters)
        {
            if (c.fishNameObject == null || c.fishNameObject.critterNameObject == null) continue;
            c.fishNameObject.UpdatePosition(c, true);
            if (fade_up)
            {
                c.fishNameObject.StartFadeUp();
            }
        }
    }

    private static bool IsTarget(CritterInfo c, bool skip_exiting)
    {
        if (c.critterObject == null || c.markedForRemove || c.migrator) return false;
        return !(skip_exiting && c.generalSpeciesData.isExitingScene);
    }
}
