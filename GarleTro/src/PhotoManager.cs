/*
 * Captures the current screen area as a PNG, shows it in a photo panel, and shares the same bytes
 * through Facebook. TakeScreenshot starts a coroutine that resets the texture, waits for the frame
 * to finish, reads and encodes the pixels, and loads them into photoTexture. The static getters
 * expose that state to the GUI code. Every static call goes through the singleton set in Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using HTTP;

public class PhotoManager : MonoBehaviour {
	
	/// <summary>
	/// The static methods throw a null reference until a PhotoManager's Start has run.
	/// </summary>
	private static PhotoManager singleton; //Singleton Object
	private int photoCount; //temp number 
	
	//UI state
	private bool showPhoto;
	/// <summary>
	/// True from the start of a capture until a quarter second after the panel opens.
	/// </summary>
	private bool takingPhoto;
	
	//Texture
	private Texture2D photoTexture;
	private byte[] photo_bytes;
	
	void Start(){
		singleton= this;
		photoTexture = new Texture2D(1, 1);
	}
	
	/// <summary>
	///Sets up the photo taking function to be called by other scripts 
	/// </summary>
	public static void TakeScreenshot()
	{
		singleton.ReallyTakeScreenshot();
	}
	
	private void ReallyTakeScreenshot()
	{
		StartCoroutine(ScreenshotEncode());
	}
	
	/// <summary>
	/// Takes a screenshot of the user's screen area.
	/// </summary>
	/// <returns>The encode.</returns>
	IEnumerator ScreenshotEncode()
	{
		DebugDisplay.AddDebugText("START SCREENSHOT NUMERATOR");
		
		ResetPhotoVars();
		
		takingPhoto = true;
		// wait for graphics to render
		yield return new WaitForEndOfFrame();
		
		Texture2D new_texture = new Texture2D(CameraManager.ScreenWidth, CameraManager.ScreenHeight, TextureFormat.RGB24, false);
		// Reads the screen area given by CameraManager, starting at its bottom-left corner, into
		// the texture at 0,0.
		new_texture.ReadPixels(new Rect(CameraManager.ScreenLeft, CameraManager.ScreenBottom, CameraManager.ScreenWidth, CameraManager.ScreenHeight), 0, 0);
		new_texture.Apply();
		
		yield return 0;

		photo_bytes= new_texture.EncodeToPNG();
		Destroy(new_texture);
    	
		
		// LoadImage resizes the 1x1 placeholder to the PNG's size. photo_bytes is kept for
		// SharePhoto.
		photoTexture.LoadImage(photo_bytes);
		showPhoto = true;
		GUIStateManager.ShowPhotoPanel();
		
		yield return new WaitForSeconds(.25f);
		takingPhoto = false;
		
	}
	
	/// <summary>
	/// Saves the image to a local file. Used for local testing.
	/// </summary>
	/// <param name="bytes">Bytes.</param>
	void SaveImageLocally(byte[] bytes){
		// FileMode.CreateNew throws if a file with this name already exists.
		FileStream stream = File.Open(Application.dataPath + "/testscreen-"+photoCount+".png", FileMode.CreateNew);
		DebugDisplay.AddDebugText("FILESTREAM");
		BinaryWriter writer = new BinaryWriter(stream);
		DebugDisplay.AddDebugText("BINARY WRITER");
		writer.Write(bytes);		
		DebugDisplay.AddDebugText("BINARY WRITER - WRITEEEEEEEEE");
		writer.Close();
		stream.Close();
		DebugDisplay.AddDebugText("FILESTREAM AND BINARYWRITER USED");
		photoCount ++;
		DebugDisplay.AddDebugText("SCREENSHOT TAKEN! - File path = " + Application.dataPath + "/testscreen-"+photoCount+".png");
	}
	
	public static bool IsTakingPhoto(){
		return singleton.takingPhoto;
	}
	
	public static bool IsPhotoTaken(){
		return singleton.showPhoto;
	}
	
	public static Texture2D CurrentPhoto(){
		return singleton.photoTexture;
	}
	
	/// <summary>
	/// Shares the photo on facebook.
	/// </summary>
	/// <param name="message">Message.</param>
	public static void SharePhoto(string message){
		
		// Sharing needs a Facebook-connected user, and the panel closes only after a successful
		// request.
		if(!UserManager.MyUser.FacebookConnected){
			Log.Main.Warning("No Facebook token set for this user.  Cannot share photo.");
			return;
		}
		
		Facebook.SharePhoto(message, singleton.photo_bytes, delegate(Request request) {
			if (Facebook.Succeeded(request)) {
				Log.Main.Info("Shared Photo via Facebook: " + request.response.Text);
				ClosePhotoPanel();
			}
		});
	}
	
	/// <summary>
	/// Used by Div tags in html panels to close the photo div
	/// </summary>
	public static void ClosePhotoPanel(){
		singleton.showPhoto = false;
	}
	
	/// <summary>
	/// Resets photo vars before a new one is taken.
	/// </summary>
	public static void ResetPhotoVars(){
		DebugDisplay.AddDebugText("DELETE PHOTO - PHOTO TEXTURE RESET");
		Destroy(singleton.photoTexture);
		singleton.photoTexture = null;
		singleton.photoTexture = new Texture2D(1,1);
	}
}
