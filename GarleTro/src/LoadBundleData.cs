/*
 * Groups a URL, priority, version, active flag, a LoadBundleReceivedFunc and three untyped object
 * arguments into one mutable record with public fields.
 */
using UnityEngine;

public class LoadBundleData
{
    public string url;
    public int priority;
    public int version;
    public bool active;
    public LoadBundleReceivedFunc func;
    public object arg1;
    public object arg2;
    public object arg3;
}
