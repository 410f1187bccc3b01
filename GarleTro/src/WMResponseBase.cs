using UnityEngine;

/// <summary>
/// Base for all responses; subclasses override Run to act when their rules pass.
/// </summary>
public class WMResponseBase : MonoBehaviour
{
	public virtual void Start ()
	{
	}
	
    public virtual void Run()
    {
    }
    
    //cleanup point for when response items get destroyed
    public virtual void OnDestroy()
    {
    }
}
