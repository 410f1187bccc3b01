using UnityEngine;

// Base class for response rules.  (A response rule is a rule that flags when
// some trigger actions happens, and, when it does, a response is initiated).
public class WMResponseRuleBase : MonoBehaviour
{
	[HideInInspector]
	public WMResponseBase theResponse;
	
	[HideInInspector]
	public WMRuleBase theRule;
	
	[HideInInspector]
	public bool evaluateActive;
	
	[HideInInspector]
	public bool markedForRemove = false;

	public virtual void Start ()
	{
		theRule = gameObject.GetComponent<WMRuleBase>();
		theResponse = gameObject.GetComponent<WMResponseBase>();

		evaluateActive = false;
		// A rule that lacks a rule component or a response component is marked, and the manager
		// will remove it.
		markedForRemove = (theRule == null) || (theResponse == null);
	}

	void EvaluatedResult(bool result)
	{
		evaluateActive = false;
		if (result == true)
		{
			theResponse.Run();
		}
	}

	public virtual void Evaluate()
	{
		if ((theRule == null) || (evaluateActive == true))
			return; // We're in the middle of evaluating another result
		
		evaluateActive = true;
		theRule.StartEvaluate(this.EvaluatedResult);
	}

	public virtual void Reset()
	{
		if (theRule != null)
		{
			// The rule is linked to this container before it is reset.
			theRule.SetContainer(this);
			theRule.Reset();
		}
	}
}
