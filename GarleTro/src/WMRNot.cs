/*
 * Rule node that reports the opposite of one child rule, which Start takes from expObj. Reset and
 * SetContainer pass down to that child once it is found.
 */
using UnityEngine;
using System.Collections;

public class WMRNot : WMRuleBase
{
    public GameObject expObj;
    private WMRuleBase expression;

    private bool expResult;

    void Start()
    {
        expression = expObj.GetComponent<WMRuleBase>();
    }

    public override void Reset()
    {
        base.Reset();

        if (expression != null)
            expression.Reset();
    }

    public override void SetContainer(WMResponseRuleBase container)
    {
        base.SetContainer(container);

        if (expression != null)
            expression.SetContainer(container);
    }

    void ExpressionResult(bool result)
    {
        expResult = result;
    }

    //we invert the response
    public override IEnumerator Evaluate(WMRuleResultsFunc results_func)
    {
        // Waiting for the child's coroutine lets ExpressionResult set expResult before it is
        // inverted.
        yield return StartCoroutine(expression.Evaluate(new WMRuleResultsFunc(ExpressionResult)));

        results_func(!expResult);

        yield break;
    }
}
