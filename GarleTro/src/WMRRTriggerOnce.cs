using UnityEngine;

// WMRRTriggerOnce
// 
// Response Rule that triggers once and doesn't do any more evaluation

public class WMRRTriggerOnce : WMResponseRuleBase
{
	bool initialResultSet; // Keep track of whether the initial rule evaluation has happened
							// This is done because we only want to run the response on a transition
							// from false to true (the initial evaluation is a transition, so we need
							// to gobble it up so we don't do the wrong response)
	bool triggered;			// Keep track of whether we've already done this once
	public bool requiresInitialEvaluate = true; // This Response Rule requires an initial evaluate by default, but
												// has to turn this off if it evaluates its components some other way
	
	// Use this for initialization
	override public void Start ()
	{
		base.Start();
		
		// A rule that skips the initial evaluation starts out able to trigger on its first true
		// result.
		initialResultSet = !requiresInitialEvaluate;
		triggered = false;
	}
	
	void EvaluatedResult(bool result)
	{
		if ((result == true) && (initialResultSet == true) && (triggered == false))
		{
			theResponse.Run();
			triggered = result;
		}
		if (initialResultSet == false)
		{
			// If the first result is true, the rule counts as already triggered, so a condition
			// that was true from the start never fires.
			triggered = result;
			initialResultSet = true;
		}
		evaluateActive = false;
	}
	
	override public void Evaluate()
	{
		if (evaluateActive == true)
			return; // We're in the middle of evaluating another result
		
		evaluateActive = true;

		// After triggering, evaluateActive stays true, so the manager treats this rule as always
		// busy.
		if (triggered == false)
		{
			theRule.StartEvaluate(this.EvaluatedResult);
		}
	}
}
