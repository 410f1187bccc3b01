/*
 * Base for the notices that EventStreamManager queues, holding a notice's kind, text, icon and
 * life counters. Subclasses override the virtual Create, OnClick and DrawEventStreamObject members
 * that the manager calls, and the icon is requested through NetworkManager using eventIconPath,
 * which delivers the texture to AssignTextureObject.
 */
using UnityEngine;

public class EventStreamObjectBase
{
    public EventStreamType eventType;
    public string eventDescription;
    public string eventIconPath;
    /// <summary>
    /// The manager raises eventLifeCurrent toward eventLifeMax and starts the fade-out once it is
    /// reached.
    /// </summary>
    public float eventLifeMax;
    public float eventLifeCurrent;
	
    public Texture2D eventIconTexture;
    public float eventIconWidth = 36;
    public float eventIconHeight = 36;
    public float descriptionAreaWidth = 400;
    public float descriptionAreaHeight = 36;
    public delegate void GlobalMigrationStart();
    
    
    public EventStreamObjectBase()
    {
    }

    public void CreateTextureObject()
    {
        NetworkManager.Singleton.LoadTextureObject(eventIconPath, AssignTextureObject);
    }

    /// <summary>
    /// Destroys any texture already held before taking the new one, so repeated loads replace it.
    /// </summary>
    public void AssignTextureObject(Texture2D new_texture)
    {
        if(eventIconTexture != null)
        {
            Object.DestroyImmediate(eventIconTexture);
        }
        eventIconTexture = new_texture;
    }
	
    public virtual void CreateEventStreamObjectRoaming(string fish_data, int owned_ID, int variant_ID)
	{

	}

    public virtual void CreateEventStreamObjectGlobalObjectiveCompletion(string global_objective_title)
    {

    }

    public virtual void CreateEventStreamObjectCinematic(string cinematic_notice)
    {

    }

    public virtual void CreateEventStreamObjectNewVariant(string fish_data, string cookie, int variant_ID)
    {

    }

    public virtual void CreateEventStreamObjectStartCinematicNewVariant(EventStreamObjectBase.GlobalMigrationStart func)
    {

    }
    
    public virtual void Start()
    {
        
    }

    public virtual void Update()
    {

    }

    public virtual void OnClick()
    {

    }

    public virtual void DrawEventStreamObject()
    {

    }
     
}
