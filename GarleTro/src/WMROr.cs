/*
 * Rule node that joins two child rules, taken in Start from leftExp and rightExp, with
 * short-circuit OR. Reset and SetContainer pass down to each child once it is found.
 */
using UnityEngine;
using System.Collections;

public class WMROr : WMRuleBase
{
    public GameObject leftExp;
    private WMRuleBase left;

    public GameObject rightExp;
    public WMRuleBase right;

    private bool leftResult;
    private bool rightResult;


    // Use this for initialization
    void Start()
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
        // Waiting for the child's coroutine lets LeftExpressionResult store leftResult before the
        // check below.
        yield return StartCoroutine(left.Evaluate(new WMRuleResultsFunc(LeftExpressionResult)));

        // A true left result reports true at once, and the right rule is not evaluated.
        if (leftResult)
        {
            results_func(true);
            yield break;
        }

        yield return StartCoroutine(right.Evaluate(new WMRuleResultsFunc(RightExpressionResult)));

        // leftResult is false on this path, so the outcome equals rightResult.
        results_func(leftResult || rightResult);

        yield break;
    }
}
