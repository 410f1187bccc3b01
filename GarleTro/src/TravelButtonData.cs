/*
 * Holds one travel button's ID, labels, image, and owned and current flags.
 */
using UnityEngine;

public class TravelButtonData  {

    public int ID;
    public string name;
    public string tooltip;
    public Texture2D buttonImg;
    public GUIContent tooltipContent;
    public bool isOwned;
    public bool isCurrent;
}
