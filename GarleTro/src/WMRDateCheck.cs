using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using Object = System.Object;

/// <summary>
/// Passes only when the local server date equals the date stored under dateName in the client
/// settings.
/// </summary>
public class WMRDateCheck : WMRuleBase
{
    //the string key of this object's date that can find it from the incoming data - ex "offshootLauchDate"
    public string dateName;

    private bool isEventDateGathered;
    private bool isEventDateFailed;

    private DateTime eventDateTime;
    private DateTime currentDateTime;

    //this shockingly simple function does all of the date comparison and blocks the other coroutine from executing it's stuff if it's the wrong day
    public override IEnumerator Evaluate(WMRuleResultsFunc results_func)
    {
        bool result = false;

        // The settings request runs only until a date is gathered; once gathered the date is
        // cached for later evaluations.
        if (!isEventDateGathered)
        {
            isEventDateFailed = false;
            HTTP.Request event_date_request = new HTTP.Request("get", NetworkManager.GetAPIURL("clientSettings"));

            event_date_request.Send(request =>
            {
                if (NetworkManager.Singleton.NetworkError(request))
                {
                    isEventDateFailed = true;
                    return;
                }

                Hashtable ht = request.response.Object;

                if (ht != null)
                {
                    // A missing key or empty value counts as failure and ends the wait with false.
                    string date = (string)ht[dateName];

                    if (!StringExtension.IsNullOrEmpty(date))
                    {
                        eventDateTime = System.Convert.ToDateTime(date);
                        isEventDateGathered = true;
                    }

                    else
                    {
                        isEventDateFailed = true;
                        return;
                    }
                }
                else
                {
                    isEventDateFailed = true;
                    return;
                }

                return;
            });
        }

        // Polls every 0.1 s; a network error sets the failed flag and ends the wait with false.
        while (!isEventDateGathered)
        {
            if (isEventDateFailed)
            {
                results_func(false);
                yield break;
            }

            yield return new WaitForSeconds(0.1f);
        }

        DateTime ct = StartupObject.ServerTime.ToLocalTime();

        // Formatting and reparsing drops the time of day, so only the calendar dates are compared;
        // the event string must also parse to midnight to be equal.
        string current_date = ct.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);

        currentDateTime = System.Convert.ToDateTime(current_date, CultureInfo.InvariantCulture);

        //return the result
        if (currentDateTime.Equals(eventDateTime))
        {
            PelranoLog.Ben("EXECUTE DATE!!!");
            result = true;
        }

        else
        {
            result = false;
        }

        results_func(result);

        yield break;
    }
}
