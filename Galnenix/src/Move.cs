/*
 * Coroutines that move a CharacterController, Transform or Rigidbody from a start point to an end
 * point over a given number of seconds. Every method follows the same pattern. A normalized timer
 * grows by Time.deltaTime times 1/time each frame, the matching extension method on the target
 * places it for that timer value, and yield return null suspends until the next frame. The shape
 * of the path is decided by the extension each method calls; the loops themselves only supply the
 * timer.
 */
using System.Collections;
using UnityEngine;

namespace Galnenix
{
    public static class Move
    {
        /// <summary>
        /// Only this variant logs before moving. Example: time 0.5 with steady 0.2-second frames
        /// gives rate 2, so timer goes 0.4, 0.8, 1.2 and the controller is positioned three times,
        /// the last with a value above 1.
        /// </summary>
        public static IEnumerator LerpCharacterController (CharacterController character, Vector3 startPosition, Vector3 endPosition, float time)
        {
            // The logged vector is end minus start, which points in the direction of
            // travel.
            Debug.Log ("Move (" + (endPosition - startPosition) + ") over time: " + time);
            float timer = 0.0f;
            // The rate turns seconds into a fraction of the move per second. A time of 0 makes the
            // float rate infinite, so with any positive frame delta the first step ends the loop.
            float rate = 1 / time;
            // A do-while runs the body at least once, and the timer is advanced before the first
            // positioning call, so the target is never placed with timer 0.
            do {
                timer += Time.deltaTime * rate;
                character.LerpPosition (startPosition, endPosition, timer);
                // Yielding null hands control back to Unity's coroutine runner and resumes on the
                // next frame, so one step happens per frame.
                yield return null;
            } while (timer < 1.0f);
        }
        
        /// <summary>
        /// Same timing loop as the controller version, but it repositions a Transform through
        /// LerpPosition and writes no log line.
        /// </summary>
        public static IEnumerator LerpTransform (Transform transformToMove, Vector3 startPosition, Vector3 endPosition, float time)
        {
            float timer = 0.0f;
            float rate = 1 / time;
            do {
                timer += Time.deltaTime * rate;
                transformToMove.LerpPosition (startPosition, endPosition, timer);
                yield return null;
            } while (timer < 1.0f);
        }
        /// <summary>
        /// Only the extension called differs from LerpTransform. The path shape comes from
        /// HermitePosition, while the duration and per-frame stepping stay identical.
        /// </summary>
        public static IEnumerator HermiteTransform (Transform transformToMove, Vector3 startPosition, Vector3 endPosition, float time)
        {
            float timer = 0.0f;
            float rate = 1 / time;
            do {
                timer += Time.deltaTime * rate;
                transformToMove.HermitePosition (startPosition, endPosition, timer);
                yield return null;
            } while (timer < 1.0f);
        }
        
        /// <summary>
        /// Shared timer loop driving SinerpPosition each frame until the timer reaches 1.
        /// </summary>
        public static IEnumerator SinerpTransformy (Transform transformToMove, Vector3 startPosition, Vector3 endPosition, float time)
        {
            float timer = 0.0f;
            float rate = 1 / time;
            do {
                timer += Time.deltaTime * rate;
                transformToMove.SinerpPosition (startPosition, endPosition, timer);
                yield return null;
            } while (timer < 1.0f);
        }
        
        public static IEnumerator CoserpTransform (Transform transformToMove, Vector3 startPosition, Vector3 endPosition, float time)
        {
            float timer = 0.0f;
            float rate = 1 / time;
            do {
                timer += Time.deltaTime * rate;
                transformToMove.CoserpPosition (startPosition, endPosition, timer);
                yield return null;
            } while (timer < 1.0f);
        }
        
        public static IEnumerator BerpTransform (Transform transformToMove, Vector3 startPosition, Vector3 endPosition, float time)
        {
            float timer = 0.0f;
            float rate = 1 / time;
            do {
                timer += Time.deltaTime * rate;
                transformToMove.BerpPosition (startPosition, endPosition, timer);
                yield return null;
            } while (timer < 1.0f);
        }

        /// <summary>
        /// As in the other Transform coroutines, the timer is not clamped here, so the final value
        /// passed to ClerpPosition can exceed 1 by up to one frame's step.
        /// </summary>
        public static IEnumerator ClerpTransform (Transform transformToMove, Vector3 startPosition, Vector3 endPosition, float time)
        {
            float timer = 0.0f;
            float rate = 1 / time;
            do {
                timer += Time.deltaTime * rate;
                transformToMove.ClerpPosition (startPosition, endPosition, timer);
                yield return null;
            } while (timer < 1.0f);
        }
        
        public static IEnumerator SmoothStepTransform (Transform transformToMove, Vector3 startPosition, Vector3 endPosition, float time)
        {
            float timer = 0.0f;
            float rate = 1 / time;
            do {
                timer += Time.deltaTime * rate;
                transformToMove.SmoothStepPosition (startPosition, endPosition, timer);
                yield return null;
            } while (timer < 1.0f);
        }

        /// <summary>
        /// The Rigidbody variants step on Time.deltaTime like the others. They hand each timer
        /// value to a Rigidbody extension whose name ends in MovePosition instead of setting the
        /// transform directly.
        /// </summary>
        public static IEnumerator LerpRigidbody (Rigidbody rigidbodyToMove, Vector3 startPosition, Vector3 endPosition, float time)
        {
            float timer = 0.0f;
            float rate = 1 / time;
            do {
                timer += Time.deltaTime * rate;
                rigidbodyToMove.LerpMovePosition (startPosition, endPosition, timer);
                yield return null;
            } while (timer < 1.0f);
        }
        
        public static IEnumerator HermiteRigidbody (Rigidbody rigidbodyToMove, Vector3 startPosition, Vector3 endPosition, float time)
        {
            float timer = 0.0f;
            float rate = 1 / time;
            do {
                timer += Time.deltaTime * rate;
                rigidbodyToMove.HermiteMovePosition (startPosition, endPosition, timer);
                yield return null;
            } while (timer < 1.0f);
        }
        
        public static IEnumerator SinerpRigidbody (Rigidbody rigidbodyToMove, Vector3 startPosition, Vector3 endPosition, float time)
        {
            float timer = 0.0f;
            float rate = 1 / time;
            do {
                timer += Time.deltaTime * rate;
                rigidbodyToMove.SinerpMovePosition (startPosition, endPosition, timer);
                yield return null;
            } while (timer < 1.0f);
        }
        
        public static IEnumerator CoserpRigidbody (Rigidbody rigidbodyToMove, Vector3 startPosition, Vector3 endPosition, float time)
        {
            float timer = 0.0f;
            float rate = 1 / time;
            do {
                timer += Time.deltaTime * rate;
                rigidbodyToMove.CoserpMovePosition (startPosition, endPosition, timer);
                yield return null;
            } while (timer < 1.0f);
        }
        
        public static IEnumerator BerpRigidbody (Rigidbody rigidbodyToMove, Vector3 startPosition, Vector3 endPosition, float time)
        {
            float timer = 0.0f;
            float rate = 1 / time;
            do {
                timer += Time.deltaTime * rate;
                rigidbodyToMove.BerpMovePosition (startPosition, endPosition, timer);
                yield return null;
            } while (timer < 1.0f);
        }

        public static IEnumerator ClerpRigidbody (Rigidbody rigidbodyToMove, Vector3 startPosition, Vector3 endPosition, float time)
        {
            float timer = 0.0f;
            float rate = 1 / time;
            do {
                timer += Time.deltaTime * rate;
                rigidbodyToMove.ClerpMovePosition (startPosition, endPosition, timer);
                yield return null;
            } while (timer < 1.0f);
        }
        
        /// <summary>
        /// This is the last of the Rigidbody variants. Like every coroutine in the class, it ends
        /// on the first frame the accumulated timer reaches or passes 1.
        /// </summary>
        public static IEnumerator SmoothStepRigidbody (Rigidbody rigidbodyToMove, Vector3 startPosition, Vector3 endPosition, float time)
        {
            float timer = 0.0f;
            float rate = 1 / time;
            do {
                timer += Time.deltaTime * rate;
                rigidbodyToMove.SmoothStepMovePosition (startPosition, endPosition, timer);
                yield return null;
            } while (timer < 1.0f);
        }
    }
}
