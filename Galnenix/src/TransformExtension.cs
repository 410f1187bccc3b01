/*
 * Extension methods on Unity's Transform that compute a position or rotation and write it straight
 * onto the transform. They keep no state: the caller passes the start value, end value and a time
 * or step argument on every call, so an animation comes from calling them repeatedly with an
 * advancing time. Position variants pass both vectors to a matching Math helper. Rotation variants
 * either blend quaternions directly or blend Euler angles through the same helpers and rebuild a
 * quaternion with Quaternion.Euler.
 */
using UnityEngine;

namespace Galnenix
{
    public static class TransformExtension
    {
        /// <summary>
        /// Composite format string with four slots: name, tag, then the pre-formatted position and
        /// Euler-angle strings.
        /// </summary>
        private const string DebugText = "Transform(name: {0}, tag: {1}, position: ({2}), rotation: ({3}))";

        /// <summary>
        /// Position and eulerAngles are both world-space values, each rendered through a Vector3
        /// DebugLog extension before being placed in the template.
        /// </summary>
        public static string DebugLog(this Transform transform)
        {
            return string.Format(DebugText, transform.name, transform.tag, transform.position.DebugLog(), transform.eulerAngles.DebugLog());
        }
        /// <summary>
        /// The start point comes from the current argument, not from the transform, so callers
        /// usually pass transform.position; with (0,0,0) toward (10,0,0) and maxDelta 2 the
        /// transform lands at (2,0,0) without overshooting.
        /// </summary>
        public static void MoveTowards(this Transform transform, Vector3 current, Vector3 positionTo, float maxDelta)
        {
            transform.position = Vector3.MoveTowards(current, positionTo, maxDelta);
        }
        /// <summary>
        /// Vector3.RotateTowards turns current toward target by at most maxRadiansDelta radians and
        /// changes its length by at most maxMagnitudeDelta; the resulting vector is assigned to
        /// position, not rotation.
        /// </summary>
        public static void RotateTowards(this Transform transform, Vector3 current, Vector3 target, float maxRadiansDelta, float maxMagnitudeDelta)
        {
            transform.position = Vector3.RotateTowards(current, target, maxRadiansDelta, maxMagnitudeDelta);
        }

        #region Lerp

        /// <summary>
        /// Every call overwrites position with the value Math.Vector3Lerp returns for this time.
        /// </summary>
        public static void LerpPosition(this Transform transform, Vector3 positionFrom, Vector3 positionTo, float time)
        {
            transform.position = Math.Vector3Lerp(positionFrom, positionTo, time);
        }
        /// <summary>
        /// Quaternion.Lerp clamps time to 0..1 and normalises the result, so time 1.5 gives
        /// rotationTo.
        /// </summary>
        public static void LerpRotation(this Transform transform, Quaternion positionFrom, Quaternion rotationTo, float time)
        {
            transform.rotation = Quaternion.Lerp(positionFrom, rotationTo, time);
        }
        /// <summary>
        /// Blends the two Euler vectors through Math.Vector3Lerp, then converts the result with
        /// Quaternion.Euler.
        /// </summary>
        public static void LerpRotation(this Transform transform, Vector3 positionFrom, Vector3 rotationTo, float time)
        {
            transform.rotation = Quaternion.Euler(Math.Vector3Lerp(positionFrom, rotationTo, time));
        }

        #endregion

        #region Hermite
        /// <summary>
        /// Position counterpart of the Hermite rotations below, delegating to Math.Vector3Hermite.
        /// </summary>
        public static void HermitePosition(this Transform transform, Vector3 positionFrom, Vector3 positionTo, float time)
        {
            transform.position = Math.Vector3Hermite(positionFrom, positionTo, time);
        }
        /// <summary>
        /// The quaternions are reduced to eulerAngles first, which Unity reports in 0..360, so -10
        /// degrees arrives as 350 before blending.
        /// </summary>
        public static void HermiteRotation(this Transform transform, Quaternion positionFrom, Quaternion rotationTo, float time)
        {
            transform.rotation = Quaternion.Euler(Math.Vector3Hermite(positionFrom.eulerAngles, rotationTo.eulerAngles, time));
        }
        /// <summary>
        /// Same as the quaternion overload but takes Euler angles as given, with no 0..360
        /// normalisation.
        /// </summary>
        public static void HermiteRotation(this Transform transform, Vector3 positionFrom, Vector3 rotationTo, float time)
        {
            transform.rotation = Quaternion.Euler(Math.Vector3Hermite(positionFrom, rotationTo, time));
        }

        #endregion

        #region Sinerp
        /// <summary>
        /// Writes the Math.Vector3Sinerp result for this time to position.
        /// </summary>
        public static void SinerpPosition(this Transform transform, Vector3 positionFrom, Vector3 positionTo, float time)
        {
            transform.position = Math.Vector3Sinerp(positionFrom, positionTo, time);
        }
        /// <summary>
        /// Converts both quaternions to 0..360 Euler angles, blends them with Math.Vector3Sinerp,
        /// and rebuilds a rotation.
        /// </summary>
        public static void SinerpRotation(this Transform transform, Quaternion positionFrom, Quaternion rotationTo, float time)
        {
            transform.rotation = Quaternion.Euler(Math.Vector3Sinerp(positionFrom.eulerAngles, rotationTo.eulerAngles, time));
        }
        public static void SinerpRotation(this Transform transform, Vector3 positionFrom, Vector3 rotationTo, float time)
        {
            transform.rotation = Quaternion.Euler(Math.Vector3Sinerp(positionFrom, rotationTo, time));
        }

        #endregion

        #region Coserp
        /// <summary>
        /// Writes the Math.Vector3Coserp result for this time to position.
        /// </summary>
        public static void CoserpPosition(this Transform transform, Vector3 positionFrom, Vector3 positionTo, float time)
        {
            transform.position = Math.Vector3Coserp(positionFrom, positionTo, time);
        }
        /// <summary>
        /// Euler-angle blend via Math.Vector3Coserp, with inputs taken from eulerAngles.
        /// </summary>
        public static void CoserpRotation(this Transform transform, Quaternion positionFrom, Quaternion rotationTo, float time)
        {
            transform.rotation = Quaternion.Euler(Math.Vector3Coserp(positionFrom.eulerAngles, rotationTo.eulerAngles, time));
        }
        public static void CoserpRotation(this Transform transform, Vector3 positionFrom, Vector3 rotationTo, float time)
        {
            transform.rotation = Quaternion.Euler(Math.Vector3Coserp(positionFrom, rotationTo, time));
        }
        #endregion

        #region Berp
        /// <summary>
        /// Writes the Math.Vector3Berp result for this time to position.
        /// </summary>
        public static void BerpPosition(this Transform transform, Vector3 positionFrom, Vector3 positionTo, float time)
        {
            transform.position = Math.Vector3Berp(positionFrom, positionTo, time);
        }
        /// <summary>
        /// Same Euler round trip as the other quaternion overloads, using Math.Vector3Berp.
        /// </summary>
        public static void BerpRotation(this Transform transform, Quaternion positionFrom, Quaternion rotationTo, float time)
        {
            transform.rotation = Quaternion.Euler(Math.Vector3Berp(positionFrom.eulerAngles, rotationTo.eulerAngles, time));
        }
        public static void BerpRotation(this Transform transform, Vector3 positionFrom, Vector3 rotationTo, float time)
        {
            transform.rotation = Quaternion.Euler(Math.Vector3Berp(positionFrom, rotationTo, time));
        }
        #endregion

        #region Clerp
        /// <summary>
        /// Writes the Math.Vector3Clerp result for this time to position.
        /// </summary>
        public static void ClerpPosition(this Transform transform, Vector3 positionFrom, Vector3 positionTo, float time)
        {
            transform.position = Math.Vector3Clerp(positionFrom, positionTo, time);
        }
        /// <summary>
        /// Euler angles from both quaternions go through Math.Vector3Clerp before Quaternion.Euler.
        /// </summary>
        public static void ClerpRotation(this Transform transform, Quaternion positionFrom, Quaternion rotationTo, float time)
        {
            transform.rotation = Quaternion.Euler(Math.Vector3Clerp(positionFrom.eulerAngles, rotationTo.eulerAngles, time));
        }
        public static void ClerpRotation(this Transform transform, Vector3 positionFrom, Vector3 rotationTo, float time)
        {
            transform.rotation = Quaternion.Euler(Math.Vector3Clerp(positionFrom, rotationTo, time));
        }
        #endregion

        #region SmoothStep
        /// <summary>
        /// Writes the Math.Vector3SmoothStep result for this time to position.
        /// </summary>
        public static void SmoothStepPosition(this Transform transform, Vector3 positionFrom, Vector3 positionTo, float time)
        {
            transform.position = Math.Vector3SmoothStep(positionFrom, positionTo, time);
        }
        /// <summary>
        /// Converts both quaternions to eulerAngles, blends them with Math.Vector3SmoothStep, and
        /// rebuilds the rotation.
        /// </summary>
        public static void SmoothStepRotation(this Transform transform, Quaternion positionFrom, Quaternion rotationTo, float time)
        {
            transform.rotation = Quaternion.Euler(Math.Vector3SmoothStep(positionFrom.eulerAngles, rotationTo.eulerAngles, time));
        }
        /// <summary>
        /// Raw Euler input, so angles outside 0..360 are passed to the blend unchanged.
        /// </summary>
        public static void SmoothStepRotation(this Transform transform, Vector3 positionFrom, Vector3 rotationTo, float time)
        {
            transform.rotation = Quaternion.Euler(Math.Vector3SmoothStep(positionFrom, rotationTo, time));
        }
        #endregion
    }
}
