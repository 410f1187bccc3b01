using UnityEngine;

// WMRRRepeating
// 
// Concrete version of a response rule that continually repeats a response
// after a rule passes.

public class WMRRRepeating : WMResponseRuleBase
{
	bool initialResultSet; // Keep track of whether the initial rule evaluation has happened
							// This is done because we only want to run the response on a transition
							// from false to true (the initial evaluation is a transition, so we need
							// to gobble it up so we don't do the wrong response)
	
	// Use this for initialization
	override public void Start ()
	{
		base.Start();
		
		initialResultSet = false;
	}
	
	void EvaluatedResult(bool result)
	{
		// The response fires on true only after an earlier result has been seen. The flag then
		// stays set, so every later true result fires it again.
		if ((result == true) && (initialResultSet == true))
		{
			theResponse.Run();
		}
		else if (initialResultSet == false)
		{
			initialResultSet = true;
		}
		evaluateActive = false;
	}
	
	override public void Evaluate()
	{
		if (evaluateActive == true)
			return; // We're in the middle of evaluating another result
		
		evaluateActive = true;
		theRule.StartEvaluate(this.EvaluatedResult);
	}
}
