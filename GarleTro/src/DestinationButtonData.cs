/*
 * Holds one entry's ID, button style, ownership flag and cost.
 */
using UnityEngine;

public class DestinationButtonData
{
    public int ID;
    public string buttonStyle;
    public bool isOwned;
    public int cost;
}
