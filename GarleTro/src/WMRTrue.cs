/*
 * Rule that reports true at once, with no waiting.
 */
using UnityEngine;
using System.Collections;

public class WMRTrue : WMRuleBase
{
    public override IEnumerator Evaluate(WMRuleResultsFunc results_func)
    {
        results_func(true);

        yield break;
    }
}
