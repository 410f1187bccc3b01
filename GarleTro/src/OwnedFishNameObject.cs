/*
 * Builds and drives a floating name tag for one sea creature. The tag has three parts: a GUIText
 * for the name, a GUITexture backing label and a GUITexture ownership dot, all created as
 * GameObjects in the constructor and left hidden. Each frame UpdateForCritter places the parts
 * over the creature and sets their alpha and colour. It then shows the label pair, the dot, or
 * nothing. Fade state is shared by StartFadeUp, FadeUp and UpdateAlpha through currentAlpha,
 * fadeValue and the fading flags.
 */
using UnityEngine;

/// <summary>
/// This is a plain class, not a component, so it gets no Unity callbacks. Its holder must call
/// UpdateForCritter every frame and must destroy the three GameObjects itself, because nothing here
/// removes them.
/// </summary>
public class OwnedFishNameObject {
	
	public string nameText = string.Empty;
	
	public GameObject critterNameObject; 
	public GameObject critterNameLabel;
	public GameObject critterOwnedDot;
	
	public bool isRoamer;
	/// <summary>
	/// Decides two things: whether the dot may show, and whether the name is tinted green or red or
	/// keeps the font colour.
	/// </summary>
	public bool isOtherUsersFish;
	
	//Placement, scaling, and timing
	private float labelWidth = 16.0f;
	private float labelHeight = 16.0f;
	private float dotWith = 40.0f;
	private float dotHeight = 40.0f;
	
	private float yTimer;
	private float yTime = 0.35f;
	private float yTarget;
	private float yActual;
	
	//Fade Alpha
	public float normalAlpha = 0.75f;
	public float currentAlpha = 0.75f;
	private float fadeValue;
	/// <summary>
	/// The alpha changes by this much per second. A fade between 0 and normalAlpha (0.75) therefore
	/// takes 0.75 / 0.4 = 1.875 seconds.
	/// </summary>
	private  float fadeRate = 0.4f;
	private bool currentlyFadingDown;
	private bool currentlyFadingUp;
	
	
	public OwnedFishNameObject(CritterInfo critter, string critter_name, bool is_other_users_fish){
		// In preview mode the constructor returns before any GameObject is made, so all three
		// fields stay null. The null check in UpdateForCritter is what keeps such an instance from
		// throwing.
		if (AppBase.Instance.RunningAsPreview()) {
			return;
		}
		fadeValue = currentAlpha;
		// Set the critter name text as the name of the fish they own, this will get updated when the user types one in
		if(critter_name != null){
			// A null name leaves nameText empty. That keeps the tag hidden in UpdateEnabledState
			// and makes the label width come out as 0.
			nameText = critter_name;
		}
		// A game object is created for each objects that needs to be rendered to make up the owned fish id animation effect.  
		//A game object with a guiText component for the actually text of the fish name
		critterNameObject = new GameObject();
		critterNameObject.AddComponent <GUIText>();
		critterNameObject.guiText.font = GUIGraffitiManager.GetGUITextFont();
		critterNameObject.guiText.alignment = TextAlignment.Center;
		critterNameObject.guiText.anchor = TextAnchor.LowerCenter;
		critterNameObject.guiText.text = critter_name;
		Material criterNameTextMat = new Material(GUIGraffitiManager.GetGUITextMaterial());
		critterNameObject.guiText.material = criterNameTextMat; //Create new instance of material to change for individual names.
		
		//A game objet with a guiTexture component the background label png of the fish name
		critterNameLabel = new GameObject();
		critterNameLabel.AddComponent<GUITexture>();
		critterNameLabel.guiTexture.texture = GUIGraffitiManager.GetFishNameLabelImg();
		
		//Demensions of the fish name background label png change based on the demensions of the fish name
		if(nameText.Length < 9){
			// Short names get 11 pixels per character and longer ones 8. For example, "Nemo" gives
			// 44 pixels and a 12-letter name gives 96.
			labelWidth = nameText.Length * 11.0f;
		}else{
			 labelWidth = nameText.Length * 8.0f;
		}
		
		//A game objet with a guiTexture component the colored dot png that appears next to the name label
		critterOwnedDot = new GameObject();
		critterOwnedDot.AddComponent <GUITexture>();
		critterOwnedDot.guiTexture.texture = GUIGraffitiManager.GetOwnershipDotImg();
		
		isOtherUsersFish = is_other_users_fish;
		
		//Disable all aspects for initialization
		Disable();
		DisableDot();
		UpdatePosition(critter, true);
	}
	
	/// <summary>
	/// Everything is hidden when TimesSquareManager.isTimesSquare is set, when fish UI is
	/// force-hidden, when a part has negative viewport z, or when there is no name. Otherwise
	/// exactly one option is chosen, the label pair or the dot, based on DisplayFishNameLabels.
	/// </summary>
	public void UpdateEnabledState(CritterInfo critter){
		// These dots are viewable if in tower or in handoffs
		if(TimesSquareManager.isTimesSquare || GUIStateManager.forceHideFishUIElements || critterOwnedDot.transform.position.z < 0 || critterNameObject.transform.position.z < 0 || critterNameObject.transform.position.z < 0 ||  nameText == string.Empty || nameText == null){ 
			Disable();
			DisableDot();
		}else{
			if(GUIMasterManager.DisplayFishNameLabels()){
				Enable();
				DisableDot();
			}else{
				EnableDot();
				Disable();
			}
		}
	}
	
	public void Enable(){
		critterNameLabel.guiTexture.enabled = true;
		critterNameObject.guiText.enabled = true;
	}
	
	/// <summary>
	/// When the dot is chosen for a user's own fish, nothing shows at all: this call does nothing
	/// for that fish, and Disable hides the label pair.
	/// </summary>
	public void EnableDot(){
		// Do not display user color dots for a user's own fish
		if(isOtherUsersFish){
			critterOwnedDot.guiTexture.enabled = true;
		}
	}
	
	public void DisableDot(){
		critterOwnedDot.guiTexture.enabled = false;
	}
	
	public void Disable(){
		critterNameLabel.guiTexture.enabled = false;
		critterNameObject.guiText.enabled = false;
	}
	
	/// <summary>
	/// The alpha reset below only takes effect on screen while currentlyFadingUp is set. Otherwise
	/// UpdateAlpha uses the global alpha instead.
	/// </summary>
	public void UpdateCritterNameText(string new_name){
		critterNameObject.guiText.text = new_name;
		nameText = new_name;
		
		// The name label also resizes based on the new name length
		if(nameText.Length < 9){
			labelWidth = nameText.Length * 11.0f;
		}else{
			 labelWidth = nameText.Length * 8.0f;
		}
		
		// Since there is an animation for font material visibility, we need to reset character visibility to make the name appear again after renaming.
		currentAlpha = 0.0f; 
		fadeValue = 0.0f;
	}
	
	/// <summary>
	/// Places all three parts at the viewport point one unit above the top of the creature, as seen
	/// from the current camera, and picks the dot texture by click state.
	/// </summary>
	public void UpdatePosition(CritterInfo critter, bool init)
	{
		
		Vector3 offsetV = new Vector3(0.0f,1.0f,0.0f);
		
		//Project
		 Vector3 projPos;
		 Vector3 pos = new Vector3(critter.critterTransform.transform.position.x,
							 	  (critter.critterTransform.transform.position.y + critter.generalMotionData.critterBoxColliderRadius), //add the radius to get the top of the fish.
							 	   critter.critterTransform.transform.position.z);
		 Vector3 camSpacePos = CameraManager.GetCurrentCameraTransform().InverseTransformPoint(pos);
		 // Depth in camera space is clamped to at least 1, so a point behind the camera is
		 // projected as if it were 1 unit ahead instead of flipping or blowing up.
		 float camDepth = camSpacePos.z;
		 camSpacePos.z = Mathf.Max(camSpacePos.z, 1.0f);
		
		 // The one-unit offset is added in camera space, so the tag rises along the screen's up
		 // direction. WorldToViewportPoint then gives x and y across the view, with z as depth.
		 projPos = CameraManager.GetCurrentCamera().WorldToViewportPoint(
			 			  CameraManager.GetCurrentCamera().transform.TransformPoint(camSpacePos + offsetV));
		 if(camDepth < 0.0f){
			 projPos.z = camDepth;
		 }
		
		//Smooth the Y
		if(init){
			//init
			yTarget = projPos.y;
			yActual = projPos.y;
		}else{
			//update
			yTarget = projPos.y;
			//start timer
			if(yTarget != yActual){
				yTimer = yTime;
			}
			//tick timer
			yTimer -= Time.deltaTime;
			if(yTimer < 0.0f){
				yTimer = 0.0f;
			}
			//Interp over time, no fanciness=
			float interpVal = 1.0f - yTimer / yTime;
			yActual = yActual + (yTarget-yActual) * interpVal;			
		}
		   
		// The text sits 0.1 further in z than the label and the dot. GUI layering therefore draws
		// it over its backing label.
		critterNameObject.transform.position = new Vector3(projPos.x, yActual, projPos.z+0.1f);
		
		critterNameLabel.transform.position = new Vector3(projPos.x , yActual, projPos.z);
		// With zero scale, pixelInset alone sets the on-screen size. Here that is labelWidth by 16
		// pixels, shifted left by half the width.
		critterNameLabel.guiTexture.transform.localScale=Vector3.zero;
		critterNameLabel.guiTexture.pixelInset = new Rect(critterNameLabel.transform.position.x-labelWidth/2f, critterNameLabel.transform.position.y,labelWidth,labelHeight);
		
		critterOwnedDot.transform.position = new Vector3(projPos.x, yActual, projPos.z);
		critterOwnedDot.guiTexture.transform.localScale=Vector3.zero;
		critterOwnedDot.guiTexture.pixelInset = new Rect(critterOwnedDot.transform.position.x-dotWith/2f, critterOwnedDot.transform.position.y,dotWith,dotHeight);
		
		//The owner dot image depends on whether the critter was clicked on
		if(critter.clickedOn){
			critterOwnedDot.guiTexture.texture = GUIGraffitiManager.GetOwnershipDotImg();
		}else{
			critterOwnedDot.guiTexture.texture = GUIGraffitiManager.GetStrangerDotImg();
		}
		
	}
	
	/// <summary>
	/// Alpha comes from the running fade-up if one is active, and from GUIGraffitiManager's shared
	/// value otherwise. FadeDown never feeds into it; currentlyFadingDown only triggers the trace
	/// log.
	/// </summary>
	public void UpdateAlpha(CritterInfo critter){
		
		if(currentlyFadingDown){
			Log.Main.Trivial("Not that anyone cares, but I am currently fading down...");
		}
		// If the fish has just spawned, this animation fades them in
		float alpha_value;
		if(currentlyFadingUp){
			FadeUp();
			alpha_value = currentAlpha;
		}else{
			alpha_value = GUIGraffitiManager.GetCurrentAlpha();
		}
		critterNameLabel.guiTexture.color = new Color(critterNameLabel.guiTexture.color.r, critterNameLabel.guiTexture.color.g, critterNameLabel.guiTexture.color.b,alpha_value);
		
		// The dot gets one eighth of the label alpha; for example, 0.75 gives about 0.094.
		critterOwnedDot.guiTexture.color = new Color(critterOwnedDot.guiTexture.color.r, critterOwnedDot.guiTexture.color.g, critterOwnedDot.guiTexture.color.b, alpha_value * 0.125f);
		
		// Green text for in progress mission, red text for standard
		if(isOtherUsersFish){
			// Another user's creature is tinted green once clicked and red otherwise. A user's own
			// creature keeps the font material's colour and only takes the new alpha.
			if(critter.clickedOn){
				critterNameObject.guiText.material.color = new Color(0, 220.0f / 255.0f, 0, alpha_value);
			}else{
				critterNameObject.guiText.material.color = new Color(250.0f / 255.0f, 20.0f / 255.0f, 0, alpha_value);
			}
		}else{
			critterNameObject.guiText.material.color = new Color(critterNameObject.guiText.font.material.color.r, 
			                                                     critterNameObject.guiText.font.material.color.g, 
			                                                     critterNameObject.guiText.font.material.color.b, 
			                                                     alpha_value);
		}
	}
	
	public void UpdateForCritter(CritterInfo critter){
		if(critterNameLabel == null || critterNameObject == null || critterNameLabel.guiTexture == null || critterNameObject.guiText == null || critterNameObject.guiText.font == null || critterNameObject.guiText.font.material == null || critterOwnedDot.guiTexture == null){
			return;
		}
		// Position is updated first so that UpdateEnabledState tests the z of this frame's
		// placement.
		UpdatePosition(critter, false);
		UpdateAlpha(critter);
		UpdateEnabledState(critter);
	}
	
	/// <summary>
	/// Unlike StartFadeUp, this only zeroes the values and leaves currentlyFadingUp as it was.
	/// </summary>
	public void NewlySpawnedFishAlphaReset(){
		currentAlpha = 0.0f;
		fadeValue = 0.0f;
	}
	
	public void StartFadeUp(){
		currentAlpha = 0.0f;
		fadeValue = 0.0f;
		currentlyFadingUp = true;
	}
	
	/// <summary>
	/// UpdateAlpha calls this each frame while fading up. currentAlpha trails fadeValue by one
	/// step, and both snap to normalAlpha once it is reached, which ends the fade.
	/// </summary>
	public void FadeUp(){
		currentAlpha = fadeValue;
		fadeValue += fadeRate * Time.deltaTime;
		if(fadeValue >= normalAlpha){
			fadeValue = normalAlpha;
			currentAlpha = normalAlpha;
			currentlyFadingUp = false;
		}
	}
	
	// If a fish ever clears the top of the city tower
	public void FadeDown(){
		// The holder must call this every frame for the fade to progress. It stops at 0 and takes
		// 1.875 seconds from 0.75.
		currentlyFadingDown = true;
		currentAlpha = fadeValue;
		fadeValue -= fadeRate * Time.deltaTime;
		if(fadeValue <= 0.0f){
			fadeValue = 0.0f;
			currentAlpha = 0.0f;
			currentlyFadingDown = false;
		}
	}
	
	
}
