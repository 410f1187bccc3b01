using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Registry of GUI rectangles (screen space, top-left origin). A click inside an area marked not
/// valid belongs to the GUI and does not reach the scene.
/// </summary>
public class ClickValidator {

	private List<ClickArea> areas = new List<ClickArea>();

	public void AddArea(ClickArea area) {
		areas.Add(area);
	}

	/// <summary>
	/// Removes the first area added with the same rectangle.
	/// </summary>
	public void RemoveArea(Rect rect) {
		int index = areas.FindIndex(a => a.rect.Equals(rect));
		if(index >= 0) {
			areas.RemoveAt(index);
		}
	}

	public bool IsValidClick(Vector2 guiPoint) {
		foreach(ClickArea area in areas) {
			Rect r = area.rect;
			if(!area.valid && guiPoint.x >= r.x && guiPoint.x < r.x + r.width && guiPoint.y >= r.y && guiPoint.y < r.y + r.height) {
				return false;
			}
		}
		return true;
	}

	public override string ToString() {
		StringBuilder text = new StringBuilder("ClickValidator: " + areas.Count + " areas");
		foreach(ClickArea area in areas) {
			text.Append("\n  " + area.rect + " valid=" + area.valid + " z=" + area.zIndex);
		}
		return text.ToString();
	}
}
