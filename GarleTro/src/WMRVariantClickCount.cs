/*
 * A click-count rule whose Evaluate reports false on both paths, whether or not the migration
 * camera mode is active.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WMRVariantClickCount : WMRuleBase
{
	public int variantID;
	public int count;
	public WMComparison comparison;

	public override IEnumerator Evaluate(WMRuleResultsFunc results_func)
	{
		if (CameraManager.IsInMigrationCamMode())
		{
			results_func(false);
			yield break;
		}
		results_func(false);
		yield break;
	}
}
