/*
 * Rule node that joins two child rules, taken in Start from leftExp and rightExp, with
 * short-circuit AND. Reset and SetContainer pass down to both children, but only once Start has
 * found them; before that they are skipped.
 */
using UnityEngine;
using System.Collections;

public class WMRAnd : WMRuleBase
{
    public GameObject leftExp;
    public GameObject rightExp;

    private WMRuleBase left;
    private WMRuleBase right;
    
    private bool leftResult;
    private bool rightResult;
    

    // Use this for initialization
    void Start ()
    {
        left = leftExp.GetComponent<WMRuleBase>();
        right = rightExp.GetComponent<WMRuleBase>();
    }

    public override void Reset()
    {
        base.Reset();

        if (left != null)
            left.Reset();

        if (right != null)
            right.Reset();
    }

    public override void SetContainer(WMResponseRuleBase container)
    {
        base.SetContainer(container);

        if (left != null)
            left.SetContainer(container);

        if (right != null)
            right.SetContainer(container);
    }

    void LeftExpressionResult(bool result)
    {
        leftResult = result;
    }

    void RightExpressionResult(bool result)
    {
        rightResult = result;
    }

    public override IEnumerator Evaluate(WMRuleResultsFunc results_func)
    {
        // Waiting for the child's coroutine lets LeftExpressionResult set leftResult before it is
        // read below.
        yield return StartCoroutine(left.Evaluate(new WMRuleResultsFunc(LeftExpressionResult)));

        // A false left result reports false at once, and the right rule is not evaluated.
        if (!leftResult)
        {
            results_func(false);
            yield break;
        }

        Debug.Log("Passed Left, starting Right");
        yield return StartCoroutine(right.Evaluate(new WMRuleResultsFunc(RightExpressionResult)));

        // leftResult is true on this path, so the outcome equals rightResult.
        results_func(leftResult && rightResult);

        yield break;
    }
}
