/*
 * Run is hooked to WaldoManager.ForceTriggerWorldOceanDay, which Start subscribes and OnDestroy
 * unsubscribes. Run requests the public feed, unlocks the whale sphere locally and starts the
 * World Ocean Day messages. The feed reply arrives later and loads the feed panel only if it holds
 * messages.
 */
using UnityEngine;
using System.Collections;

public class WMWorldOceanDay : WMResponseBase
{
	public override void Start ()
	{
		PelranoLog.Ben("START WORLD OCEAN DAY RESPONSE BASE!");
		
		WaldoManager.ForceTriggerWorldOceanDay += Run;
	}
	
    public override void Run()
    {
    	base.Run();
    	
    	PelranoLog.Ben("RUN WORLD OCEAN DAY RESPONSE BASE!");
    	PelranoLog.Ben("RUN WORLD OCEAN DAY RESPONSE BASE!");
    	PelranoLog.Ben("RUN WORLD OCEAN DAY RESPONSE BASE!");
    	
    	GetFeedEvents();
    	
    	//unlock the whale sphere
    	GUITravelWidget.LocalUnlockSphere((int)SphereIndex.WHALE);
    	
    	//start the messaging - in theory this is supposed to come after all the migration screens; but we leave the cinematic and return to the gallery
		MessageManager.StartWorldOceanDay();
    }
    
    
    private void GetFeedEvents ()
	{
		PelranoLog.Ben("WHALE - GET FEED EVENTS");
		
		string url = NetworkManager.GetAPIURL("publicFeed");
		string theURL = url + "?type=divein&limit=200";
		
		HTTP.Request theRequest = new HTTP.Request("get", theURL);

		// Network errors and null or empty arrays are dropped with no retry. The list is loaded
		// with false, unlike the whale cinematic, which passes true.
		theRequest.Send(request => {
			if (NetworkManager.Singleton.NetworkError(request))
			{
				return;
			}
			
			ArrayList messagesArray = request.response.Array;
			
			if (messagesArray != null && messagesArray.Count > 0)
			{
				PelranoLog.Ben("WHALE - PROCESS FEED EVENTS - COUNT = " + messagesArray.Count);
			
				GUIFeedPanel.LoadInitialMessageList(messagesArray, false);
			}
		});
	}

    public override void OnDestroy()
    {
    	PelranoLog.Ben("DESTROY WORLD OCEAN DAY RESPONSE BASE!");
    	
    	base.OnDestroy();
    	
    	WaldoManager.ForceTriggerWorldOceanDay -= Run;
    }
}
