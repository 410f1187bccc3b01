/*
 * Holds the about, credits, loading-panel and social-connect success and failure texts, all null
 * until assigned.
 */
using UnityEngine;

#pragma warning disable 1591

public class HelpMessages
{
    public string aboutTxt = null;
    public string creditsTxt = null;
    public string panelLoadingTxt = null;
    public string facebookConnectSuccessTxt = null;
    public string facebookConnectFailTxt = null;

}
