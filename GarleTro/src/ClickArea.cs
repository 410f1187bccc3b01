/*
 * Holds a screen rectangle with a validity flag and z index for click hit-testing.
 */
using UnityEngine;

public class ClickArea
{
    public bool valid;
    public int zIndex;
    public Rect rect;

    public ClickArea( bool _valid, int _zIndex, Rect _rect )
    {
        valid = _valid;
        zIndex = _zIndex;
        rect = _rect;
    }
}
