/*
 * Pushes ocean depth colours, key and ambient light, caustics and glow values to every shader
 * through global properties. It also sizes the camera planes and the far clip plane to the visible
 * sphere distance, and eases that distance toward a new target each frame. The first instance to
 * start becomes both the original and the current one, later ones become the level instance, and
 * all static calls act on whichever instance is current. When unityFog is on, the colour of the
 * built-in fog follows camera height.
 */
using UnityEngine;

public class GlobalOceanShaderAdjust : MonoBehaviour {

	/// <summary>
	/// Target distance that Update eases dist toward; it equals dist when no expansion is pending.
	/// </summary>
	private float newDist;
	private float lerpTime;
	private float lerpTimeLeft;
	private GameObject[] camPlanes;
	/// <summary>
	/// The first instance to start is kept for ResetToOG and the latest later one for ResetToLevel,
	/// while instance is the one that every static method reads and writes.
	/// </summary>
	static private GlobalOceanShaderAdjust ogInstance;
	static private GlobalOceanShaderAdjust levelInstance;
	static private GlobalOceanShaderAdjust instance;
	public float dist = 1000.0f;
	public bool unityFog = false;
	public float deepestPointBrightness = 0.0f;
	public Color deepColor = new Color(0.003f, 0.01f, 0.125f, 0f);
	public Color middleColor = new Color (0.015f, 0.2f, 0.4f, 0f);
	public Color shallowColor = new Color (0.03f, 0.386f, 0.8f, 0f);
	public float deepestPoint = 2600.0f;
	public float depthPower = 1.0f;
	public float fishDepthPower = 1.0f;
	public float depthStartVal = 0.1f;
	public Transform lightTransform;
	public Vector4 keyLightDir = new Vector4 (0.0f, 1.0f, 0.0f, 1.0f);
	public Color keyLightColor = new Color (1.0f, 1.0f, 1.0f, 1.0f);
	public float keyLightIntensity = 1.5f;
	public Color ambLightColor = new Color (0.1f, 0.1f, 0.1f, 1.0f);
	public float ambLightMult = 2.5f;
	public float causticsTileMult = 0.003f;
	public float causticsMult = 0.5f;
	public float causticsSpeed = 9.6f;
	public float fishCausticMult = 3.0f;
	public float glow_glowIntensity = 1.6f;
	public int glow_blurIterations = 5;
	public float glow_blurSpread = 1.0f;
	public Color glow_glowTint = new Color(1.0f, 1.0f, 1.0f, 0f);

	private static Log log = Log.GetLog (typeof(GlobalOceanShaderAdjust).FullName);	

	public void AdjustToParams(bool do_planes)
	{
		Shader.SetGlobalFloat ("_DepthMax", dist);
		Shader.SetGlobalFloat ("_DeepestPoint", deepestPoint);
		Shader.SetGlobalFloat ("_DeepestPointBrightness", deepestPointBrightness);
		Shader.SetGlobalColor ("_DeepColor", deepColor);
		Shader.SetGlobalColor ("_MiddleColor", middleColor);
		Shader.SetGlobalColor ("_ShallowColor", shallowColor);
		Shader.SetGlobalFloat ("_DepthPower", depthPower);
		Shader.SetGlobalFloat ("_fishDepthPower", fishDepthPower);
		Shader.SetGlobalFloat ("_DepthStartVal", depthStartVal);
		// Only the xyz of keyLightDir is used, normalized, so its w component has no effect.
		Vector3 target = new Vector3(keyLightDir.x, keyLightDir.y, keyLightDir.z);
		target.Normalize ();
		if(lightTransform != null)
		{
			Shader.SetGlobalMatrix("_lightMatrix", lightTransform.localToWorldMatrix);
		}
		Shader.SetGlobalVector ("_lightDir", target);
		Shader.SetGlobalColor ("_keyLightColor", keyLightColor);
		Shader.SetGlobalFloat ("_keyLightIntensity", keyLightIntensity);
		Shader.SetGlobalFloat ("_keyLightMult", keyLightIntensity);
		Shader.SetGlobalColor ("_ambLightColor", ambLightColor);
		Shader.SetGlobalFloat ("_causticsTileMult", causticsTileMult);
		Shader.SetGlobalFloat ("_causticsMult", causticsMult);
		Shader.SetGlobalFloat ("_CausticSpeed", causticsSpeed);
		Shader.SetGlobalFloat ("_CausticMult", fishCausticMult);
		Shader.SetGlobalFloat ("_ambLightMult", ambLightMult);

		if(do_planes)
		{
			// Planes scale with distance relative to 1500: dist 3000 gives mult 2 and scale (500,
			// 360, 280). They sit at z = dist, just inside the far clip plane set 100 beyond.
			float mult = dist / 1500.0f;
			foreach(GameObject go in camPlanes)
			{
				go.transform.localPosition = new Vector3(0.0f, 0.0f, dist);
				go.transform.localScale = new Vector3(250.0f*mult, 180.0f*mult, 140.0f*mult);
			}
		}
		Camera.main.farClipPlane = dist+100;
        log.Debug("#############################     glow adjust        ###############################");
		log.Debug (Camera.main.gameObject.name+" glowIntensity "+ glow_glowIntensity +" blurIterations "+glow_blurIterations+" blurSpread "+glow_blurSpread+" glowTint "+glow_glowTint);
		// Expects a GlowEffect on the main camera, and overwrites its settings on every call.
		GlowEffect ge = Camera.main.gameObject.GetComponent<GlowEffect> ();
		ge.glowIntensity = glow_glowIntensity;
		ge.blurIterations = glow_blurIterations;
		ge.blurSpread = glow_blurSpread;
		ge.glowTint = glow_glowTint;
	}

	static public void ResetToOG()
	{
		// Switches only when the original is not already current, and the original's values are
		// pushed again. The level instance is kept, because ResetToLevel switches back to it.
		if(instance != ogInstance)
		{
			if(instance != levelInstance)
			{
				DestroyImmediate(instance);
			}
			instance = ogInstance;
			instance.AdjustToParams(true);
		}
	}

	static public void ResetToLevel()
	{
		if(instance != levelInstance)
		{
			// The original is never destroyed, because ResetToOG switches back to it.
			if(instance != ogInstance)
			{
				DestroyImmediate(instance);
			}
			instance = levelInstance;

			// The light transform is looked up again by the name Sun each time the level instance
			// is restored.
			GameObject go = GameObject.Find("Sun");
			if(go!=null)
			{
				instance.lightTransform = go.transform;
			}
			else
			{
				instance.lightTransform = null;
			}
			instance.AdjustToParams(true);
			//fog setup
			if(SphereManager.GetCurrentSphere() == 7)
			{
				log.Trace("we are in deep sphere so lets turn on fog rendering");
				// Sphere 7 gets black linear fog from 0.001 to 1000, and every other sphere turns
				// fog off.
				RenderSettings.fog = true;
				RenderSettings.fogColor = Color.black;
				RenderSettings.fogMode = FogMode.Linear;
				RenderSettings.fogStartDistance = 0.001f;
				RenderSettings.fogEndDistance = 1000;
			}
			else
			{
				log.Trace("we are in NOT in deep sphere so no fog");
				RenderSettings.fog = false;
			}
		}
	}

	static public void StaticAdjustToParams(bool do_planes)
	{
		instance.AdjustToParams(do_planes);
	}

	static public float CurrentDistance()
	{
		return instance.dist;
	}

	static public void SetDeepColor(Color new_color)
	{
		instance.deepColor = new_color;
	}

	static public void SetShallowColor(Color new_color)
	{
		instance.shallowColor = new_color;
	}

	static public void SetDist(float new_dist)
	{
		instance.dist = new_dist;
		instance.newDist = new_dist;
		// Matching newDist and clearing the timer cancels any expansion in progress, so the new
		// distance applies at once.
		instance.lerpTimeLeft = 0.0f;
		instance.AdjustToParams(true);
	}

	static public void ExpandSphere(float amt, float tm)
	{
		instance.lerpTime = tm;
		instance.lerpTimeLeft = tm;
		// Only sets the target, and Update then moves dist toward it; the amount is added to the
		// current dist, not to a pending target.
		instance.newDist = instance.dist + amt;
	}
	
	float camYA, camYB;
	
	public Color updateWater(float camY){
		// With deepestPoint 2600: camY -1300 gives known 0.5 and negKnown 0, so the result is
		// middleColor. camY 0 gives known 1 and negKnown 1, so the result is shallowColor. camY
		// -2600 or below gives deepColor, since Color.Lerp clamps its factor.
		float known = Mathf.Clamp ((1.0f + camY / deepestPoint), 0, 1);
		Debug.Log ("changed: " + camY);
		float negKnown = Mathf.Clamp (-1.0f + known * 2.0f, 0, 1);
		Color val = Color.Lerp (deepColor, middleColor, 2.0f*known);
		val = Color.Lerp (val, shallowColor, 2.0f*Mathf.Pow(negKnown,2.0f));
		return val;
	}

	void Start () {
		bool set = false;

		// Starting far from any real height makes the first Update always recolour the fog.
		camYB = 10000.0f;
		if(ogInstance == null)
		{
			set = true;
			instance = this;
			ogInstance = this;
		}
		else
		{
			levelInstance = this;
			// A later component replaces a current level instance, but leaves the original current
			// until ResetToLevel is called.
			if(instance != ogInstance)
			{
				DestroyImmediate(instance);
				instance = this;
			}
		}
		newDist = dist;


		camPlanes = GameObject.FindGameObjectsWithTag("CamPlane");
		// Values are applied at start in preview, or by the first instance when not in the travel
		// camera; a level instance otherwise waits for ResetToLevel.
		if(AppBase.Instance.RunningAsPreview())
		{
			AdjustToParams(true);
		}
		else if(set && !CameraManager.IsInTravelCamera())
		{
			AdjustToParams(true);
		}

		if(unityFog)
		{
			RenderSettings.fogEndDistance = dist;
			RenderSettings.fogStartDistance = depthStartVal;
			RenderSettings.fogMode = FogMode.Linear;
			RenderSettings.fogColor = updateWater(Camera.main.gameObject.transform.position.y);
			RenderSettings.fog = true;
		}
	}
	
	// Update is called once per frame
	void Update () {

		camYA = Camera.main.gameObject.transform.position.y;
		float mult = Mathf.Abs (camYA - camYB);
		// Fog is recoloured only after the camera has moved more than 1.5 units vertically since
		// the previous frame.
		if(unityFog && mult > 1.5)
		{
			RenderSettings.fogColor= updateWater(camYA);
		}
		camYB = camYA;
		if (AppBase.Instance.RunningAsPreview())
			return;

		if(dist != newDist && !CameraManager.IsInTravelCamera())
		{
			// tweenVal rises from 0 as lerpTimeLeft runs down, and each frame lerps the remaining
			// gap. With lerpTime 2 and half of it left, dist moves half of the way left. Once
			// lerpTimeLeft reaches 0, Mathf.Lerp clamps tweenVal to 1 and dist lands on newDist.
			float tweenVal = lerpTime > 0.0f ? 1-(lerpTimeLeft/lerpTime) : 1.0f;
			dist = Mathf.Lerp (dist, newDist, tweenVal);
			AdjustToParams(true);
			lerpTimeLeft -= Time.deltaTime;
		}
	}
}
