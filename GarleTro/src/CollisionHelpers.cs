/*
 * Moves a transform by a requested amount using repeated sphere casts. At each hit it stops just
 * before the surface and removes the part of the remaining movement that points into the surface.
 * The transform then slides along the surface until the movement is used up, nothing is hit, or
 * the attempt limit is reached.
 */
using UnityEngine;

public class CollisionHelpers
{
    // given a move amount and radius, do a sphere cast to check for collisions along the way,
    // where collision occurs, stop at move the farm the original move back and reflect off
    // the collision surface in the direction of the remaining move amount left.
    // do this up to a maximum number of 'slide_cnt' times.
    // trans - transform for the game object who's position is in question.
    // move_amt - the desired amt to move this frame.
    // radius - the sphere cast radius, used to determine if a sliding collision has just occurred.
    // layer_mask - the bits used for the raycast
    // slide_cnt - the number of sliding attempts before giving up.
    // norm - the last detected collision normal 
    // return - true if a collision occurred
    public static bool SphereSlide( Transform trans, Vector3 move_amt, float radius, int layer_mask, int slide_cnt, ref Vector3 norm )
    {
        bool coll = false;    // true if we've collided with a blocking object just now.

        float move_dist = move_amt.magnitude;

        var ray = new Ray( trans.position, move_amt );

        RaycastHit hit;

        bool done = false;

        int cnt = 0;

        // A zero-length move would give the cast no direction, so the method returns before
        // casting.
        if ( Mathf.Approximately( move_dist, 0.0f ) )
        {
            // Nothing to do.
            return false;
        }

        while ( !done )
        {
            if ( Physics.SphereCast( ray, radius, out hit, move_dist, layer_mask ) )
            {
                coll = true;
                norm = hit.normal;

                Vector3 new_trans_dir = ray.direction;
                // The transform stops 0.02 short of the hit. When the hit is closer than that, it
                // stays at the ray origin and does not move.
                if ( hit.distance <= (0.02f) )
                {
                    new_trans_dir = Vector3.zero;
                    trans.position = ray.origin;
                }
                else
                {
                    new_trans_dir *= (hit.distance - (0.02f));
                }

                trans.position += new_trans_dir;

                // The remaining distance uses the full hit distance, not the shortened step. For a
                // 1-unit move hitting at 0.4, 0.6 is left. Removing the component along the normal
                // leaves the sliding part. A move straight into a wall leaves zero, which ends the
                // loop.
                float remaining_move_dist = (move_dist - hit.distance);
                move_amt *= (remaining_move_dist / move_dist);
                float dot = Vector3.Dot( move_amt, hit.normal );
                move_amt -= (hit.normal * dot);

                ray.origin = trans.position;
                move_dist = move_amt.magnitude;
                // Unity normalises a Ray's direction, so the cast length comes from move_dist
                // alone.
                ray.direction = move_amt;
            }
            else
            {
                // we can move all the way to the specified location.
                trans.position += move_amt;
                done = true;
            }

            if ( Mathf.Approximately( move_dist, 0.0f ) )
            {
                done = true;
            }

            ++cnt;
            // cnt counts every cast, so a slide_cnt of 1 or less allows only the first cast and no
            // slide.
            if ( cnt >= slide_cnt )
            {
                done = true;
            }
        }

        // norm is written only on a hit. Otherwise the caller's value is left unchanged.
        return coll;
    }
}
