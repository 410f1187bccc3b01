using System.Collections; 

using UnityEngine;

/// <summary>
/// Whale version of the sphere cinematic: also drives feed, invite and donation panels, and falls
/// back to adding a plain whale when the cinematic isn't played.
/// </summary>
public class WMWhaleMigrationCinematic : WMCritterSphereCinematic
{
	public static bool playCinematic = false;
	
	//--PUBLIC METHODS--//
	public override void Start ()
	{
		// In preview no handlers are attached; OnDestroy checks the same condition so the detach
		// matches.
		if (AppBase.Instance.RunningAsPreview())
			return;
		
    	// Panel chain: travel done shows the feed panel, closing the feed panel shows the invite,
    	// closing the invite shows the donation panel.
    	TravelCameraMode.Singleton.TravelFinished += StartCinematicUI;
    	
    	GUIFeedPanel.Singleton.FeedPanelDestroyed += ShowInvitePanel;
    	GUICinematicInvite.Singleton.CinematicInviteDestroyed += ShowDonationPanel;
    	
		JSBridge.UserDonated += DonationComplete;
	}
	
    public override void Run()
    {
    	//starts off running in the gallery if realTimeRunningSimInSphere is just way out there so we don't start this on load; also load the item if it's not owned yet
    	if (!AppBase.Instance.RunningAsPreview())
    	{
    		DatabaseManager.IsItemLocalForVariant(176, false, false);
    	}
    	
    	//when we're about to really give this to the user, turn this to false
    	if (playCinematic || !UserManager.MyUser.OwnsSphere((int)SphereIndex.WHALE))
    	{
    		PelranoLog.Ben("PLAY CINEMATIC - playCinematic var = " + playCinematic);
    		PelranoLog.Ben("PLAY CINEMATIC - IS SPHERE OWNED = " + UserManager.MyUser.OwnsSphere((int)SphereIndex.WHALE));
    		
    		base.Run();
    		
    		GetFeedEvents();
    		
    		// Overrides the base outro handler with this class's private OutroCameraFinished,
    		// which keeps the player in the sphere instead of travelling back.
    		CinematicCameraMode cinCam = outroCamera as CinematicCameraMode;
	        cinCam.SetFinishedCallback(OutroCameraFinished);
	    	
	    	// The flag is one-shot and cleared after a forced play.
	    	playCinematic = false;
    	}
    	else
    	{
    		SimInstance.Instance.AddCrittersToPopulation(critterPrefab, 1, 176);
    	}
    }
    
    public void StartCinematicUI ()
	{
		PelranoLog.Ben("TRAVEL TO HABITAT COMPLETED - WHALEEEEE");
		
		//in case the player has gotten away while the whale is loading for some reason
		if (!isPlaying)
			return;
		
		Metrics.Report(new string[] {"WhaleCinematic", "Viewed",
			UserManager.MyUser.userID + "-" + ((UserManager.MyUser.nickname != null) ? UserManager.MyUser.nickname : string.Empty) + (UserManager.MyUser.isGuest ? "-guest" : string.Empty)
		});
		
		PelranoLog.Ben("TRAVEL TO HABITAT COMPLETED - WHALEEEEE");
		
		//only users can submit messages to the server
		if (!UserManager.MyUser.isGuest)
		{
			Hashtable parsed = new Hashtable();
			parsed.Add("type", "whale_migration");
			parsed.Add("content", "Going to see Big Blu!");
			
			string url = NetworkManager.GetAPIURL("user", "feedEvent");
			HTTP.Request theRequest = new HTTP.Request("post", url, parsed);

			theRequest.Send();
		}
		
		GUIGraffitiManager.ExternalFadeEntireGUIOut();
		
		GUIFeedPanel.ShowFeedPanel();
	}
    
    //--GUI Requests--//
    public void ShowInvitePanel ()
    {
    	GUICinematicInvite.StartDrawingInvite();
    }
    
    public void ShowDonationPanel ()
    {
    	GUIWhaleDonationPanel.StartDrawingPanel();
    }
    
    public void DonationComplete ()
    {
    	PelranoLog.Ben("WHALEMIGRATIONCINEMATIC - WHALE DONATION SUCCESSFUL!");
    	
    	Metrics.Report(new string[] {"WhaleCinematic", "DonationComplete",
			UserManager.MyUser.userID + "-" + ((UserManager.MyUser.nickname != null) ? UserManager.MyUser.nickname : string.Empty) + (UserManager.MyUser.isGuest ? "-guest" : string.Empty)
		});
    	
    	GUIWhaleDonationPanel.StopDrawingPanel();
		
		// Marks sphere 15 owned, so later runs take the plain-whale branch.
		SphereDataManager.SetOwned((int)SphereIndex.WHALE);
		
		//start the messaging - in theory this is supposed to come after all the migration screens; but we leave the cinematic and return to the gallery
		MessageManager.TextMessageGeneric("whalehabitat", DonationMessagingComplete);
    }
    
    public void DonationMessagingComplete ()
    {
    	MessageManager.FacebookPostPromptGeneric("whaledonation", 176);
    }
    
    private void GetFeedEvents ()
	{
		PelranoLog.Ben("WHALE - GET FEED EVENTS");
		PelranoLog.Ben("WHALE - GET FEED EVENTS");
		
		//ok, we're going to get a fixed number for the users times square tiles to do this right - this may not be exactly what i want, but now they all have the same number but not to many
		string url = NetworkManager.GetAPIURL("publicFeed");
		// A fixed limit of 200 gives every tile the same number of feed entries.
		string theURL = url + "?type=divein&limit=200";
		
		PelranoLog.Ben("WHALE - GET FEED EVENTS URL = " + theURL);
		
		HTTP.Request theRequest = new HTTP.Request("get", theURL);

		// Errors and empty lists leave the feed panel unloaded.
		theRequest.Send(request => {
			if (NetworkManager.Singleton.NetworkError(request))
			{
				PelranoLog.Ben("WHALE - PROCESS FEED EVENTS - ERROR");
				PelranoLog.Ben("WHALE - PROCESS FEED EVENTS - ERROR");
				PelranoLog.Ben("WHALE - PROCESS FEED EVENTS - ERROR");
				
				return;
			}
			
			ArrayList messagesArray = request.response.Array;
			
			if (messagesArray != null && messagesArray.Count > 0)
			{
				PelranoLog.Ben("WHALE - PROCESS FEED EVENTS - COUNT = " + messagesArray.Count);
				PelranoLog.Ben("WHALE - PROCESS FEED EVENTS - COUNT = " + messagesArray.Count);
			
				GUIFeedPanel.LoadInitialMessageList(messagesArray, true);
			}
			else
			{
				PelranoLog.Ben("WHALE - PROCESS FEED EVENTS - COUNT = 0 OR MESSAGES NULL");
			}
		});
	}
	
	private void OutroCameraFinished (BaseCameraMode the_camera)
	{
		PelranoLog.Ben("WHALE - OUTRO CAMERA FINISHED");
		
		GUIFeedPanel.RemoveFeedPanel();
			
		GraffitiCameraMode.blockSwitches = false;
		
		//this timer totally isn't enough to do this right, the whale just looks like a whale after this has happened
		TimingManager.setTimeout(10.0f, InitializeCritter);
    }
    
    public override void OnDestroy ()
    {
    	base.OnDestroy();
    	
    	if (AppBase.Instance.RunningAsPreview())
			return;
    	
    	TravelCameraMode.Singleton.TravelFinished -= StartCinematicUI;
    	
    	GUIFeedPanel.Singleton.FeedPanelDestroyed -= ShowInvitePanel;
    	GUICinematicInvite.Singleton.CinematicInviteDestroyed -= ShowDonationPanel;
    	
    	JSBridge.UserDonated -= DonationComplete;
    }
}
