/*
 * Records owned-moment events on the server and runs the avatar upload flow. When SphereManager
 * raises ownedMomentTriggered, a PUT stamps that owned variant's moment as "now". ChooseAvatar
 * sets blockCasting and sends a home directory and an open request to other components on this
 * GameObject. Results come back into FileWindowCanceled, FileWindowClosed and OpenFile, which
 * report through UploadImageCompleted. OpenFile reads the chosen file, shrinks it to fit within
 * 512 pixels, and posts it as the avatar.
 */
using System.Security;
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using HTTP;

public delegate void UploadImageResultDelegate(ImageUploadResult result);

public enum ImageUploadResult {
	Success,
	Failure,
	Closed,
	NonImageFile
};

public class SyncManager : MonoBehaviour {
	/// <summary>
	/// Set in Awake with no check, so the last instance to wake wins, and it is null before any
	/// Awake.
	/// </summary>
	static SyncManager singleton;
	static public SyncManager Singleton {get {return singleton;}}

	public UploadImageResultDelegate UploadImageCompleted;

	/// <summary>
	/// Stays true from ChooseAvatar until 0.2 seconds after cancel or close; nothing else here
	/// clears it.
	/// </summary>
	public static bool blockCasting = false;

	static Log log = Log.GetLog(typeof(SyncManager).FullName);

	void Awake(){ singleton = this;}

	void Start() {
		SphereManager.ownedMomentTriggered += OwnedMomentTriggered;
	}
	
	void OwnedMomentTriggered(int user_id, int owned_id) {
		Hashtable parameters = new Hashtable();
		parameters.Add("ownedvariantid", owned_id.ToString());
		string url = NetworkManager.GetAPIURL("user", "ownedVariant", null, parameters);
		Hashtable postData = new Hashtable();
		postData.Add("ownedMomentAt", "now");
		// Only failure is logged; a successful response is ignored.
		Request req = new Request("put", url, postData);
		req.Send((Request request) => {
			if(NetworkManager.Singleton.NetworkError(request, false)) {
				log.Error("Error marking owned critters ownership moment.");
				return;
			}
		});
	}

	public void ChooseAvatar(){
		blockCasting = true;
		string linuxOrMacPath;

		// Windows builds the home path from HOMEDRIVE plus HOMEPATH; every other platform uses
		// HOME.
		if(Application.platform == RuntimePlatform.WindowsPlayer
		   || Application.platform == RuntimePlatform.WindowsEditor)
		{
			//on windows get environment variables for home drive and path and combine
			linuxOrMacPath = System.Environment.ExpandEnvironmentVariables("%HOMEDRIVE%%HOMEPATH%");

		}else{ //osx or linux build
			linuxOrMacPath = System.Environment.GetEnvironmentVariable("HOME");
		}

		// SetPath goes first so the window opens at the home directory.
		gameObject.SendMessage("SetPath", linuxOrMacPath);
		gameObject.SendMessage("OpenFileWindow");
	}

	void FileWindowCanceled(){
		// Only cancel reports Closed; FileWindowClosed raises nothing.
		if(UploadImageCompleted != null) UploadImageCompleted(ImageUploadResult.Closed);
		TimingManager.setTimeout(0.2f,()=>{
			blockCasting = false;
		});
	}

	void FileWindowClosed(){
		TimingManager.setTimeout(0.2f, ()=>{
			blockCasting = false;
		});
	}

	void OpenFile(string path_and_file)
	{
		// A missing or unreadable path throws out of this method, and no result is reported.
		byte[] bytes = File.ReadAllBytes(path_and_file);
		// The 4x4 size is a placeholder; LoadImage resizes the texture to the decoded image.
		Texture2D loadTexture = new Texture2D(4, 4);
		if(!loadTexture.LoadImage(bytes)){
			if(UploadImageCompleted != null) UploadImageCompleted(ImageUploadResult.NonImageFile);
			return;
		}
		// The longer side becomes 512 and the other keeps the ratio with integer division:
		// 1024x768 gives 512x384, and 800x800 takes the else branch and gives 512x512.
		if(loadTexture.width > 512 || loadTexture.height > 512){
			int width = 512, height = 512;
			if(loadTexture.width > loadTexture.height) height = (512 * loadTexture.height) / loadTexture.width;
			else width = (512 * loadTexture.width) / loadTexture.height;
			Debug.Log("RESIZING! h "+height+" w "+width);
			TextureResize.Point(ref loadTexture, width, height);
			// Only resized images are re-encoded as PNG; smaller ones upload their original file
			// bytes.
			bytes = loadTexture.EncodeToPNG();
		}
		string url = NetworkManager.GetAPIURL("user", "uploadAvatar");
		WWWForm postData = new WWWForm();
		postData.AddBinaryData("avatar", bytes);
		Request request = new Request("post", url, postData);
	
		request.Send((Request req) => {
			if(NetworkManager.Singleton.NetworkError(req, false))
			{
				log.Error("Error uploading user avatar to s3.");
				if(UploadImageCompleted != null) UploadImageCompleted(ImageUploadResult.Failure);
				return;
			}
			PelranoLog.Ben("SYNCMANAGER - UPLOAD SUCCESS!!!!!"); 
			PelranoLog.Ben("SYNCMANAGER - UPLOAD SUCCESS!!!!!"); 
			PelranoLog.Ben("SYNCMANAGER - UPLOAD SUCCESS!!!!!"); 

			// Success is raised before the profile panel gets the possibly resized texture.
			if(UploadImageCompleted != null) UploadImageCompleted(ImageUploadResult.Success);
			GUIPersonalPanel.UpdateProfileImage(loadTexture);
			
		});
	}

}
