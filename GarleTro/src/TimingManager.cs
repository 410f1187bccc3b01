/*
 * Runs a callback once after a delay in seconds, using a coroutine on the shared TimingManager
 * instance; a null callback is skipped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TimingManager : SingletonBehaviour<TimingManager>
{
	static TimingManager()
	{
		IsCreateInstance = true;
	}

	public static void setTimeout(float seconds, System.Action callback)
	{
		Instance.StartCoroutine(Instance._setTimeout(seconds, callback));
	}

	IEnumerator _setTimeout(float seconds, System.Action callback)
	{
        yield return new WaitForSeconds(seconds);
		if (callback != null)
		{
			callback();
		}
	}
}
