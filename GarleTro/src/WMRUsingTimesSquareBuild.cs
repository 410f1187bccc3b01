/*
 * Takes part in a web-market rule check only in a kiosk build or a flagged preview, and otherwise
 * marks its owning container for removal.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WMRUsingTimesSquareBuild : WMRuleBase
{
	public bool testInPreview;		// for testing

	public override IEnumerator Evaluate(WMRuleResultsFunc results_func)
	{
		if (testInPreview && AppBase.Instance.RunningAsPreview()) {
			results_func(true);
		} else if (!TimesSquareManager.isTimesSquare) {
			if (myContainer != null) {
				myContainer.markedForRemove = true;
			}
		} else {
			results_func(true);			
		}
		yield break;
	}
}
