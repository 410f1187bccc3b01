/*
 * Runs the scene's response rules one at a time. A coroutine waits five seconds, collects every
 * WMResponseRuleBase found by FindObjectsOfType, then every three seconds evaluates the next rule
 * in round-robin order. It skips its turn while paused, uninitialised, in travel or intro camera,
 * or reloading. Rules marked for removal are purged before and after each step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WMRRManager : MonoBehaviour
{
	static WMRRManager singleton;

	public WMRRManager()
	{
	}
	
	public static WMRRManager Instance
	{
		get
		{
			return singleton;
		}
	}
	
	/// <summary>
	/// responseRules is the evaluation list; sphereResponseRules holds the rules added by the
	/// latest reload so the next reload can remove them.
	/// </summary>
	List<WMResponseRuleBase> responseRules;
	List<WMResponseRuleBase> sphereResponseRules;
	
	int rulesBeingEvaluated = 0;
	bool evaluationPaused = false;

	int currentRuleIdx = 0;

	bool rulesReloadActive = false;

	void Awake()
	{
		singleton = this;
		responseRules = new List<WMResponseRuleBase>();
		sphereResponseRules = new List<WMResponseRuleBase>();
	}
	
	// Use this for initialization
	void Start ()
	{
		StartCoroutine(EvaluateRules());
		currentRuleIdx = 0;
	}

	public void LoadInNewRules()
	{
		rulesReloadActive = true;
		currentRuleIdx = 0;
		Debug.Log("Reloading the rules!");
		// Only rules from the previous reload are dropped; rules from SetupRules stay, and the
		// Contains check keeps them from being added twice.
		foreach(var o in sphereResponseRules)
		{
			responseRules.Remove(o);
		}
		sphereResponseRules.Clear();
		sphereResponseRules.TrimExcess();
		
		// This only warns; the reload goes ahead anyway.
		if(NumRulesBeingEvaluated() > 0)
		{
			Log.Main.Warning ("RULES BEING RUN WHEN TRYING TO RELOAD THEM!");
		}
		WMResponseRuleBase[] respRules = FindObjectsOfType(typeof(WMResponseRuleBase)) as WMResponseRuleBase[];
		foreach(WMResponseRuleBase rule in respRules)
		{
			if(!responseRules.Contains(rule))
			{
				responseRules.Add(rule);
				sphereResponseRules.Add(rule);
			}
			// Every found rule is reset, including ones already in the list.
			rule.Reset();
		}
		rulesReloadActive = false;
	}

	public void EvaluateAllOnce()
	{
		foreach(WMResponseRuleBase rule in responseRules)
		{
			rule.Evaluate();
		}
	}

	public int NumRulesBeingEvaluated()
	{
		int count = 0;
		foreach (WMResponseRuleBase rule in responseRules)
		{
			if (rule.evaluateActive == true)
			{
				count++;
			}
		}
		return count;
	}

	public void PauseRuleEvaluations(bool pause_em)
	{
		evaluationPaused = pause_em;
	}
	
	// Cleanup any unwanted rules
	void CleanUp()
	{
		// Each pass removes one marked rule, since the list cannot change inside its foreach, and
		// passes repeat until none is found.
		bool done = false;
		WMResponseRuleBase rule_to_remove = null;
		
		while(!done)
		{
			done = true;
			foreach(WMResponseRuleBase r in responseRules)
			{
				if (rule_to_remove == null && r.markedForRemove == true)
				{
					done = false;
					rule_to_remove = r;
				}
			}
			if (rule_to_remove != null)
			{
				responseRules.Remove(rule_to_remove);
				rule_to_remove = null;
			}
		}
	}

	void SetupRules()
	{
		// Find all the rules
		WMResponseRuleBase[] respRules = FindObjectsOfType(typeof(WMResponseRuleBase)) as WMResponseRuleBase[];
		responseRules.AddRange(respRules);
		foreach(WMResponseRuleBase rule in respRules)
		{
			rule.Reset();
		}
		
		CleanUp();
	}
	
	IEnumerator EvaluateRules()
	{
		yield return new WaitForSeconds(5);
		
		SetupRules();

		while(true)
		{
			// Check to see if we should be doing rule evaluations
			if ((evaluationPaused == true) ||
				(AppBase.Instance.Initialized() == false) ||
				(CameraManager.IsInTravelCamera() == true) ||
				(CameraManager.IsInIntroCamMode() == true) ||
			    (rulesReloadActive == true))
			{
				// No we shouldn't so just return until we should be doing them
				yield return new WaitForSeconds(1.0f);
				continue;
			}

			// Cleaning up can shrink the list, so an index past its end starts again at 0. A reload
			// resets the index to 0.
			CleanUp();
			if (currentRuleIdx >= responseRules.Count)
			{
				currentRuleIdx = 0;
			}
			if (this.responseRules.Count > 0)
			{
				responseRules[currentRuleIdx].Evaluate();
				currentRuleIdx++;
				if (currentRuleIdx >= responseRules.Count)
				{
					currentRuleIdx = 0;
				}
			}

			// Cleanup any unwanted rules
			CleanUp();

			yield return new WaitForSeconds (3.0f);
		}
	}

	public static void StoreRuleData()
	{
	}
	
	void ReallyStoreRuleData()
	{
		StartCoroutine (_ReallyStoreRuleData ());
	}
	
	IEnumerator _ReallyStoreRuleData()
	{
		foreach (WMResponseRuleBase response_rule in singleton.responseRules)
		{
			// The exact type is compared, so subclasses of WMRVariantRepeatingClickCount are not
			// stored.
			if (response_rule.theRule.GetType () == typeof(WMRVariantRepeatingClickCount))
			{
				WMRVariantRepeatingClickCount temp_rule = (WMRVariantRepeatingClickCount)response_rule.GetComponent (typeof(WMRVariantRepeatingClickCount));
				// Waits in half-second steps until the variant's item is local, then stores
				// prevMod and count; rules are handled in order, one after another.
				while (DatabaseManager.IsItemLocalForVariant (temp_rule.variantID) == false)
				{
					yield return new WaitForSeconds (0.5f);
				}
				DatabaseManager.AddRuleStateToDataArray (temp_rule.variantID, temp_rule.prevMod, temp_rule.count);
			}
		}
	}
}
