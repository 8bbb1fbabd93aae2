/*
 * Defines the XML save model and reads and writes it. PersistentData is the root and holds
 * per-scene SceneData entries and a list of sidewalk objects, each object being a TravelObjectData
 * stored as XML attributes. Save serializes the whole instance to a file; Load and
 * LoadFromResources deserialize into a temporary instance and copy four fields onto this one, so
 * references to this object stay valid.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Fields absent from a loaded file keep the initializer values here, such as -1 positions, because
/// XmlSerializer builds each object with its default constructor before reading attributes.
/// </summary>
public class TravelObjectData
{
    [XmlAttribute ("Name")]
    public string Name = string.Empty;

    [XmlAttribute ("UniqueID")]
    public string UniqueID = string.Empty;

    [XmlAttribute ("OriginalScene")]
    public string OriginalScene = string.Empty;

    [XmlAttribute ("xPos")]
    public float xPos = -1;

    [XmlAttribute ("yPos")]
    public float yPos = -1;

    [XmlAttribute ("zPos")]
    public float zPos = -1;

    [XmlAttribute ("PrefabPath")]
    public string PrefabPath = string.Empty;

    [XmlAttribute ("TexturePath")]
    public string TexturePath = string.Empty;

    [XmlAttribute ("Parent")]
    public string Parent = string.Empty;

    [XmlAttribute ("CurrentBrightness")]
    public float CurrentBrightness = 10f;

    [XmlAttribute ("IsSleeping")]
    public bool IsSleeping;

    [XmlAttribute ("IsSittingDown")]
    public bool IsSittingDown;

    [XmlAttribute("AnimationHasBeenToggled")]
    public bool AnimationHasBeenToggled;

    [XmlAttribute("LightHasBeenFixed")]
    public bool LightHasBeenFixed;

    [XmlAttribute ("UnwrappedGift")]
    public bool UnwrappedGift;

    [XmlAttribute ("IsCooked")]
    public bool IsCooked;

    [XmlAttribute ("NumberOfDrinkServings")]
    public int NumberOfDrinkServings = -100;

    [XmlAttribute ("LiquidColorR")]
    public float LiquidColorR = 1;

    [XmlAttribute ("LiquidColorG")]
    public float LiquidColorG = 1;

    [XmlAttribute ("LiquidColorB")]
    public float LiquidColorB = 1;

    [XmlAttribute ("LiquidColorA")]
    public float LiquidColorA = 1;

	/// <summary>
	/// Each entry is written as a child element named "string".
	/// </summary>
	[XmlArray ("CombinedFrom"),XmlArrayItem ("string")]
    public List<string> CombinedFrom = new List<string>();
}

/// <summary>
/// One scene's saved state: whether it was set up, a camera position, and object lists by role.
/// </summary>
public class SceneData
{
    [XmlAttribute ("SceneHasBeenInitialized")]
    public bool SceneHasBeenInitialized;

    [XmlAttribute ("CameraPosition")]
    public float CameraPosition = 0;

    [XmlAttribute ("SceneName")]
    public string SceneName = string.Empty;

    [XmlArray ("DraggableObjectsInScene"), XmlArrayItem ("Object")]
    public List<TravelObjectData> DraggableObjectsInScene = new List<TravelObjectData> ();

    [XmlArray ("StaticObjectsInScene"), XmlArrayItem ("Object")]
    public List<TravelObjectData> StaticObjectsInScene = new List<TravelObjectData> ();

    /// <summary>
    /// For this list and the next, the XML element names differ from the field names; files use the
    /// element names.
    /// </summary>
    [XmlArray ("RemovedObjects"), XmlArrayItem ("Object")]
    public List<TravelObjectData> RemovedTravelObjectDatas = new List<TravelObjectData>();

    [XmlArray ("AddedObjects"), XmlArrayItem ("Object")]
    public List<TravelObjectData> AddedTravelObjectDatas = new List<TravelObjectData> ();

    [XmlArray ("CharactersWithItemsInScene"), XmlArrayItem ("Object")]
    public List<TravelObjectData> CharactersWithItemsInScene = new List<TravelObjectData> ();
}

[XmlRoot ("PersistentData")]
public class PersistentData
{
    [XmlAttribute ("HasBeenInitialized")]
    public bool HasBeenInitialized;

    /// <summary>
    /// A new instance starts at 8; loading replaces it with the file's value.
    /// </summary>
    [XmlAttribute ("VersionNumber")]
    public float VersionNumber = 8;

    /// <summary>
    /// Private, so XmlSerializer ignores it; it only carries Load's result.
    /// </summary>
    private bool _couldLoad;

    [XmlArray ("SceneDatas")]
    public List<SceneData> SceneDatas = new List<SceneData> ();

    [XmlArray ("ObjectsOnSidewalk")]
    public List<TravelObjectData> ObjectsOnSidewalk = new List<TravelObjectData> ();

    public void Save (string path)
    {
        var serializer = new XmlSerializer (typeof(PersistentData));
        // FileMode.Create replaces any existing file at the path.
        using (var stream = new FileStream (path, FileMode.Create))
        {
            serializer.Serialize (stream, this);
        }

        Debug.Log ("Saved persistant data to " + path);
    }

    public bool Load (string path)
    {
        _couldLoad = true;
        try
        {
            // LoadStream's using block disposes this stream.
            System.IO.Stream extra = new FileStream(path, FileMode.Open);
            LoadStream(extra);

            Debug.Log("Loaded persistant data from " + path);
        }
        catch (FileNotFoundException)
        {
            Debug.Log("Couldn't find file to load at path '" + path + "'. No big deal!");
            _couldLoad = false;
        }
        catch (System.Exception)
        {
            // Any other failure, including a deserialization error rethrown by LoadStream, also
            // returns false, with the same message.
            Debug.Log("Couldn't find file to load at path '" + path + "'. No big deal!");
            _couldLoad = false;
        }
        return _couldLoad;
    }

    void LoadStream (Stream stream)
    {
        // Rewinding requires a seekable stream; a FileStream on disk is one.
        stream.Position = 0;
        var serializer = new XmlSerializer (typeof(PersistentData));
        using (stream)
       	{
            PersistentData temp = new PersistentData();
		    try{
            var reader = new XmlTextReader (stream);
            // With no resolver, external DTDs and entities referenced by the file are not fetched.
            reader.XmlResolver = null;
		    temp = serializer.Deserialize(reader) as PersistentData;
		    }
		    catch (System.Exception)
			{
			// If the file can't be deserialized, the error goes on to Load, which returns false
			// and keeps the data in memory as it was.
			Debug.LogError("ERROR!! Save file can't be deserialized");
			throw;
			}
            
            
            // The lists are taken by reference from the temporary instance, which is dropped
            // afterwards.
            this.ObjectsOnSidewalk = temp.ObjectsOnSidewalk;
            this.SceneDatas = temp.SceneDatas;
            this.HasBeenInitialized = temp.HasBeenInitialized;
            this.VersionNumber = temp.VersionNumber;
            stream.Flush();
            // clear
            temp = null;
        }
    }

    // Load up default save file from Resources...
    public bool LoadFromResources (string path)
    {
        // Resources paths omit the file extension; a missing asset returns null.
        TextAsset sceneDatasTextAsset = (TextAsset)Resources.Load(path, typeof(TextAsset));
        if (sceneDatasTextAsset == null)
        {
            Debug.Log("Couldn't load original save file from " + path);
            return false;
        }

        try
        {
            // TextAsset.ToString returns the asset's text; parse errors are caught below and
            // reported as false.
            LoadXml (sceneDatasTextAsset.ToString ());
        }
        catch (System.Exception)
        {
            Debug.Log("Couldn't load original save file from " + path);
            return false;
        }
        return true;
    }

    void LoadXml (string xml)
    {
        var serializer = new XmlSerializer (typeof(PersistentData));
        using (var stream = new StringReader (xml))
        using (var reader = new XmlTextReader (stream))
        {
            reader.XmlResolver = null;
            // The parsed result is fully built before any field here changes; an error propagates
            // to LoadFromResources.
            var temp = serializer.Deserialize (reader) as PersistentData;
            reader.Close ();
            stream.Dispose ();
            this.ObjectsOnSidewalk = temp.ObjectsOnSidewalk;
            this.SceneDatas = temp.SceneDatas;
            this.HasBeenInitialized = temp.HasBeenInitialized;
            this.VersionNumber = temp.VersionNumber;
            // clear
            temp = null;
        }
    }
}
