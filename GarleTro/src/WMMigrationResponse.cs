/*
 * Plays a migration cinematic for one variant once the event stream calls back: a coroutine waits
 * for the variant's item to load, then fades to black, and the fade callback switches to the
 * migration camera and shows theMessage.
 */
using UnityEngine;
using System.Collections;

public class WMMigrationResponse : WMGlobalMessageResponse
{
	//the ID that will migrate next
	public int variantID;
	
    public override void Run()
    {
    	EventStreamManager.CreateEventStreamObjectStartCinematicNewVariant(StartHandleMigration);
    }
    
    public void StartHandleMigration ()
    {
    	StartCoroutine(HandleMigration());
    }
    
    private void FadeIntoMigrateFinished (object arg)
    {
    	CameraManager.SwitchToCamera(CameraType.MigrationCamera);
	
		//start the message going on the panel
		EventStreamManager.StartCinematicEvent(theMessage);
		
		//sets the variant into motion
		GUIGraffitiManager.StartMigrationFrame();
    }
    
    private IEnumerator HandleMigration()
    {
    	UnityEngine.Object go = null;
    	
    	// Polls every 0.5 s, with no cap on retries, until the item object is returned.
    	while (go == null)
		{
    		go = DatabaseManager.GetOrLoadItemObject(variantID);
			if (go == null)
			{
				yield return new WaitForSeconds(0.5f);
			}
		}
		
		MigrationCameraMode.SetVarientIDToLoad(variantID);
    	
		GUIMasterManager.StartCameraFadeToBlack(0.5f, FadeIntoMigrateFinished, null);
    }
}
