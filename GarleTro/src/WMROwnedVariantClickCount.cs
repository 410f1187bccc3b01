/*
 * Rule whose Evaluate reports false on every path: in migration camera mode, when the variant has
 * no positive owned ID, and after that lookup succeeds.
 */
using UnityEngine;
using System.Collections;

public class WMROwnedVariantClickCount : WMRuleBase 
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

    	int owned_id = DatabaseManager.GetOwnedIDForVariantID(variantID);
        
        if (owned_id <= 0) 
        {
            results_func(false);
        	yield break;
        }

        results_func(false);
    }
}
