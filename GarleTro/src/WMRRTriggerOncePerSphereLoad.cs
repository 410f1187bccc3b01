/*
 * Evaluate starts a check on theRule, and EvaluatedResult receives its answer; both share the
 * evaluateActive, initialResultSet and triggered flags, which Reset restores according to
 * requiresInitialEvaluate.
 */
using UnityEngine;

//A rule that runs its response at most once after being reset, when its evaluated condition reports true
public class WMRRTriggerOncePerSphereLoad : WMResponseRuleBase
{

    //True when we have received a report from the rule after being reset.
    private bool initialResultSet = false;

    //True when this rule has sent a trigger response since the last time it was reset.
    private bool triggered = false;

    //True normally, if false the first evaluated result after a reset may already trigger the response
    public bool requiresInitialEvaluate = true;




    public WMRRTriggerOncePerSphereLoad()
    {}

    public override void Start()
    {
        base.Start();
        Reset();
    }

    public override void Reset ()
    {
        base.Reset();
        // With requiresInitialEvaluate false, the first result counts as a later one, so a true
        // answer fires at once.
        initialResultSet = !requiresInitialEvaluate;
        triggered = false;
        evaluateActive = false;
    }

    private void EvaluatedResult( bool result )
    {
        // This runs before initialResultSet is updated, so a required initial result never fires.
        if (result && initialResultSet && !triggered)
        {
            theResponse.Run();
            triggered = result;
        }

        if (!initialResultSet)
        {
            // A condition already true at the first report blocks firing until the next reset.
            triggered = result;
            initialResultSet = true;


        }

        evaluateActive = false;
    }

    public override void Evaluate()
    {
        if(evaluateActive || triggered)
        {
            return;
        }
        evaluateActive = true;

        theRule.StartEvaluate( EvaluatedResult );

    }

}
