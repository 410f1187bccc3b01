/*
 * Rule whose Evaluate reports false on every path, after checking migration camera mode and then
 * the variant's owned ID. GetData packs variantID, prevMod and count into a RuleStateData.
 */
using UnityEngine;
using System.Collections;

public class WMROwnedVariantRepeatingClickCount : WMRuleBase 
{
    public int variantID;
    public int count;

    /// <summary>
    /// Stays -1 in this class, so GetData reports a current count of -1.
    /// </summary>
    private int prevMod = -1;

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
    
    public override RuleStateData GetData ()
    {
    	RuleStateData theData = new RuleStateData();
    	
    	theData.variantID = variantID;
    	theData.currentCount = prevMod;
    	theData.totalCount = count;
    	
    	return theData;
	}
}
