/*
 * Base behaviour for web-market rules. A caller starts a rule through StartEvaluate, which runs
 * Evaluate as a Unity coroutine on this component. The rule answers through the callback, which
 * may fire after a delay or not at all. Subclasses override Evaluate and may use CompareIntValues
 * and the container link set by SetContainer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public delegate void WMRuleResultsFunc(bool result);

public class WMRuleBase : MonoBehaviour
{
	[HideInInspector]
	public WMResponseRuleBase	myContainer;

	static public bool CompareIntValues(WMComparison op, int left, int right)
	{
		switch (op)
		{
			case WMComparison.NotEqual:
				return left != right;
			case WMComparison.Equal:
				return left == right;
			case WMComparison.Less:
				return left < right;
			case WMComparison.LessEqual:
				return left <= right;
			case WMComparison.Greater:
				return left > right;
			case WMComparison.GreaterEqual:
				return left >= right;
			default:
				break;
		}
		// Any comparison value not handled above yields false.
		return false;
	}

	public virtual void Reset() {}

	public virtual void SetContainer(WMResponseRuleBase container)
	{
		myContainer = container;
	}

	public virtual IEnumerator Evaluate(WMRuleResultsFunc results_func)
	{
		results_func(false);
		yield break;
	}

	public void StartEvaluate(WMRuleResultsFunc results_func)
	{
		StartCoroutine(Evaluate(results_func));
	}

	public virtual RuleStateData GetData()
	{
		// Rules that keep no state return null.
		return null;
	}
}
