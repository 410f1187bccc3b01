/*
 * Plain holder that pairs a function name with an object array of arguments.
 */
using UnityEngine;

public class ExternalCallData
{
	public string functionName;
	public object[] args;


	public ExternalCallData()
	{
	}
}
