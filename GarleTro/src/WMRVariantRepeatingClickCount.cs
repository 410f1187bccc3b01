/*
 * Reports true each time an item's click count crosses into a new multiple of count. It keeps the
 * previous quotient in prevMod between evaluations and saves the quotient and remainder through
 * DatabaseManager. For example, with count 5, going from 9 clicks to 10 clicks moves the quotient
 * from 1 to 2, so the rule fires once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WMRVariantRepeatingClickCount : WMRuleBase
{
	public int variantID;
	public int count;
	public int remainder;
	/// <summary>
	/// A value of -1 means no evaluation has run yet.
	/// </summary>
	public int prevMod = -1;

	public override IEnumerator Evaluate(WMRuleResultsFunc results_func)
	{
		if (CameraManager.IsInMigrationCamMode())
		{
			results_func(false);
			yield break;
		}

		// click count check
		if (!DatabaseManager.IsItemLocalForVariant(variantID, false, false))
		{
			// Without local item data, no result is reported at all.
			yield break;
		}

		ItemData item_data = DatabaseManager.GetItemDataForVariant(variantID);
		int variant_click_count = item_data.numClicks;
		int mod = variant_click_count / count;
		remainder = variant_click_count % count;

		bool result = false;
		// The first run only records a baseline, so it never fires, even if clicks already exceed
		// count.
		if (prevMod == -1)
		{// 最初
			prevMod = mod;
		}
		else
		{
			result = CompareIntValues(WMComparison.Less, prevMod, mod);
			prevMod = mod;
		}

		DatabaseManager.UpdateRuleState(variantID, mod, remainder);

		results_func(result);
		yield break;
	}

	public override RuleStateData GetData()
	{
		// currentCount carries the stored quotient, not the raw click total.
		return new RuleStateData() { variantID = variantID, currentCount = prevMod, totalCount = count };
	}
}
