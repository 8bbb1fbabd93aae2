/*
 * Keeps the state of items consistent across scene loads in a Unity game. On setup it reads a save
 * file, indexes every item component in the scene by unique ID, and restores their positions,
 * parents and component flags. It also destroys objects that left the scene and creates objects
 * that arrived from other scenes or from the shared sidewalk. During play, public event methods
 * update the in-memory lists AddedObjects, RemovedObjects and ObjectsOnSidewalk.
 * SaveDataForObjectsInScene writes those lists back into the current scene's SceneData when the
 * scene is left or the application quits. Every method works on the static persistentData and on
 * AllObjectsInScene, so SetupHandler must run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The static instance and persistentData are reassigned on each scene setup, so Instance always
/// refers to the handler that most recently ran SetupHandler.
/// </summary>
public class TravelObjectsHandler : MonoBehaviour
{
	/// <summary>
	/// Unique IDs of draggable items now in this scene that did not start here. At save time each
	/// ID is turned back into a record through AllObjectsInScene, so every ID must still be a key
	/// in that dictionary.
	/// </summary>
	public List<string> AddedObjects;
	/// <summary>
	/// Records of items that belong to this scene but are no longer in it. They are kept as records
	/// rather than components, so they outlive the destroyed GameObjects.
	/// </summary>
	public List<TravelObjectData> RemovedObjects;
	/// <summary>
	/// Live components of the items on the sidewalk. The sidewalk is shared by all scenes through
	/// persistentData.ObjectsOnSidewalk and is rebuilt from this list on save.
	/// </summary>
	public List<DraggableItemData> ObjectsOnSidewalk;
	
	/// <summary>
	/// Maps a uniqueID to its component and its saved TravelObjectData (tod). The tod stays null
	/// for authored objects until SetupHandler or LoadDataForItem assigns one. Children registered
	/// by CreateTravelObject never get a tod.
	/// </summary>
	public Dictionary<string, ItemInScene> AllObjectsInScene;
	public List<DraggableItemData> AllDraggableObjectsInScene;
	/// <summary>
	/// Holds only non-draggable items whose shouldBeSaved flag is set; other static items are
	/// indexed in AllObjectsInScene but never saved.
	/// </summary>
	public List<ItemData> StaticObjectsInScene;
	public List<DraggableItemData> CharactersInScene;
	
	/// <summary>
	/// Looked up in Start, after SetupHandler, so it is still null during setup.
	/// SaveDataForObjectsInScene reparents nested characters to it.
	/// </summary>
	private SidewalkSurface sidewalkSurface;
	private SceneData currentSceneData;
	/// <summary>
	/// LoadData discards any save whose VersionNumber is below this value and loads the bundled
	/// copy instead.
	/// </summary>
	private static float currentVersionNumber = 8.0f;
	private static TravelObjectsHandler instance;
	private static PersistentData persistentData;
	/// <summary>
	/// Set by LoadData. Every later Save call writes to this file.
	/// </summary>
	private static string path = string.Empty;
	
	public static TravelObjectsHandler Instance
	{
		get
		{
			return instance;
		}
	}
	
	/// <summary>
	/// Rebuilds persistentData from disk on every scene setup. If Load reports failure, or the
	/// stored version is older (for example 7.5 against 8.0), the bundled resource copy is used
	/// instead.
	/// </summary>
	private static void LoadData()
	{
		System.GC.Collect();
		
		path = Application.persistentDataPath + "/PersistentData_TelvelixTown.xml";
		persistentData = new PersistentData();
		if (!persistentData.Load(path))
		{
			Debug.Log("Failed to load persistent data from " + path + ", will load original save file instead");
			LoadOriginalData();
		}
		else if (persistentData.VersionNumber < currentVersionNumber)
		{
			Debug.Log("Save file version is too old, will load original save file instead (version is: " + persistentData.VersionNumber + ", should be: " + currentVersionNumber + ")");
			LoadOriginalData();
		}
	}
	
	/// <summary>
	/// Replaces the data with the bundled resource. If that also fails, it starts an empty save
	/// stamped with the current version. Both outcomes are written to path, so the next LoadData
	/// finds a current file.
	/// </summary>
	private static void LoadOriginalData()
	{
		string resourcePath = "SaveData/PersistentData_TelvelixTown";
		if (persistentData.LoadFromResources(resourcePath))
		{
			Debug.Log("Loaded save file from " + resourcePath);
		}
		else
		{
			Debug.Log("Failed to load file from " + resourcePath);
			Debug.Log("Will clear persistent data");
			persistentData = new PersistentData();
			persistentData.VersionNumber = currentVersionNumber;
		}
		persistentData.Save(path);
	}
	
	/// <summary>
	/// In builds, setup runs in Awake so that Instance and the lists are ready before other
	/// components' Start. In the editor, setup is deferred to Start.
	/// </summary>
	private void Awake()
	{
		if (Application.isEditor)
		{
			return;
		}
		
		SetupHandler();
	}
	
	private void Start()
	{
		if (Application.isEditor)
		{
			System.GC.Collect();
			SetupHandler();
		}
		
		ColliderTools.AdjustCollidersMinSize();
		
		// Each Find call searches the scene again. If no object with this name exists,
		// sidewalkSurface stays null.
		if (GameObject.Find("SidewalkSurface") != null)
		{
			sidewalkSurface = GameObject.Find("SidewalkSurface").GetComponent<SidewalkSurface>();
		}
		
		// Runs after SetupHandler has reparented restored objects, so only items still lacking a
		// Surface parent fall.
		AddItemsToNearestSurface();
	}
	
	/// <summary>
	/// Order matters: load the file, set instance, index the scene, seed the scene list on a fresh
	/// save, snapshot the scene on its first visit, seed the sidewalk, then apply saved changes. On
	/// the Map scene, only the first two steps happen.
	/// </summary>
	private void SetupHandler()
	{
		LoadData();
		
		instance = this;
		
		if (Application.loadedLevelName == "Map")
		{
			return;
		}
		
		SetupAllObjectsInSceneDictionary();
		
		// A fresh save gets one empty SceneData per listed name. The loaded level must be one of
		// these names, or Find below returns null.
		if (!persistentData.HasBeenInitialized)
		{
			string[] sceneNames = new string[]
			{
				"Park",
				"Restaurant",
				"FamilyHome",
				"HavannasRoom",
				"PoliceStation",
				"Store",
				"ParkWithLake"
			};
			foreach (string sceneName in sceneNames)
			{
				SceneData sceneData = new SceneData();
				sceneData.SceneName = sceneName;
				persistentData.SceneDatas.Add(sceneData);
			}
			persistentData.Save(path);
		}
		
		currentSceneData = persistentData.SceneDatas.Find((SceneData e) => e.SceneName == Application.loadedLevelName);
		
		// On the first visit, the camera x and the authored layout are stored before any saved
		// changes are applied. This gives later visits a baseline to compare against.
		if (!currentSceneData.SceneHasBeenInitialized)
		{
			currentSceneData.SceneHasBeenInitialized = true;
			currentSceneData.CameraPosition = Camera.main.transform.position.x;
			CreateInitialDataForObjectsInScene();
			persistentData.Save(path);
		}
		
		// The sidewalk is seeded only once, on the first non-Map scene set up after a fresh or
		// cleared save. The flag is then saved so this block does not run again.
		if (!persistentData.HasBeenInitialized)
		{
			CreateInitialDataForObjectsOnSidewalk();
			persistentData.HasBeenInitialized = true;
			persistentData.Save(path);
		}
		
		// Any exception while applying saved data resets the save file and reloads the level; see
		// HandleException.
		try
		{
			Camera.main.transform.position = new Vector3(currentSceneData.CameraPosition, Camera.main.transform.position.y, Camera.main.transform.position.z);
			
			// Attaches the saved records to authored objects by ID. Saved IDs that no longer exist
			// in the scene are skipped.
			foreach (TravelObjectData tod in currentSceneData.DraggableObjectsInScene)
			{
				if (AllObjectsInScene.ContainsKey(tod.UniqueID))
				{
					AllObjectsInScene[tod.UniqueID].tod = tod;
				}
			}
			
			foreach (TravelObjectData tod in currentSceneData.StaticObjectsInScene)
			{
				if (AllObjectsInScene.ContainsKey(tod.UniqueID))
				{
					AllObjectsInScene[tod.UniqueID].tod = tod;
				}
			}
			
			// An authored object whose ID is on the sidewalk has been carried away, so its copy in
			// this scene is destroyed.
			foreach (TravelObjectData travelObjectData in persistentData.ObjectsOnSidewalk)
			{
				if (AllObjectsInScene.ContainsKey(travelObjectData.UniqueID))
				{
					DestroyTravelObject(travelObjectData);
				}
			}
			
			// Rebuilt from the saved list. Each entry's scene copy is destroyed; if it is not
			// present, DestroyTravelObject may drop the entry again.
			RemovedObjects = new List<TravelObjectData>();
			foreach (TravelObjectData travelObjectData in currentSceneData.RemovedTravelObjectDatas)
			{
				RemovedObjects.Add(travelObjectData);
				DestroyTravelObject(travelObjectData);
			}
			
			AddedObjects = new List<string>();
			// CreateTravelObject reuses the component if the ID already exists. An added item that
			// is also in RemovedObjects is taken out of the scene list. It is destroyed unless it
			// is also on the sidewalk, where the next loop picks it up.
			foreach (TravelObjectData travelObjectData in currentSceneData.AddedTravelObjectDatas)
			{
				DraggableItemData draggableItemData = CreateTravelObject(travelObjectData);
				if (draggableItemData != null)
				{
					AddedObjects.Add(draggableItemData.uniqueID);
					if (RemovedObjects.Find((TravelObjectData s) => s.UniqueID == travelObjectData.UniqueID) != null)
					{
						AllDraggableObjectsInScene.Remove(draggableItemData);
						if (persistentData.ObjectsOnSidewalk.Find((TravelObjectData s) => s.UniqueID == travelObjectData.UniqueID) == null)
						{
							SafelyDestroyItem(draggableItemData);
						}
					}
					else
					{
						AllDraggableObjectsInScene.Add(draggableItemData);
					}
				}
			}
			
			// Sidewalk items are created here even though they are not placed in the room. They go
			// into ObjectsOnSidewalk, not AllDraggableObjectsInScene.
			ObjectsOnSidewalk = new List<DraggableItemData>();
			foreach (TravelObjectData tod in persistentData.ObjectsOnSidewalk)
			{
				DraggableItemData draggableItemData = CreateTravelObject(tod);
				if (draggableItemData != null)
				{
					ObjectsOnSidewalk.Add(draggableItemData);
				}
			}
			
			// Runs after every object exists, because LoadDataForItem resolves parents by ID.
			// Characters saved as staying in this scene are then taken back off the sidewalk list.
			LoadDataForObjectsInScene();
			MoveCharactersFromSidewalkToRoom();
		}
		catch (UnityException e)
		{
			HandleException(e);
		}
		catch (NullReferenceException e)
		{
			HandleException(e);
		}
		catch (KeyNotFoundException e)
		{
			HandleException(e);
		}
		catch (Exception e)
		{
			HandleException(e);
		}
	}
	
	/// <summary>
	/// ClearPersistentData writes a fresh save with HasBeenInitialized unset. The reloaded level
	/// therefore seeds every scene and the sidewalk again.
	/// </summary>
	private void HandleException(Exception e)
	{
		Debug.LogError("ERROR! ERROR! ERROR! Failed to load from save file, will reset the save file to its original state and reload the scene.");
		Debug.LogError("Exception: " + e);
		ClearPersistentData();
		Application.LoadLevel(Application.loadedLevel);
	}
	
	/// <summary>
	/// Candidates are collected first and dropped in a second pass. Items whose parent is a
	/// DraggableGift are left in place.
	/// </summary>
	private void AddItemsToNearestSurface()
	{
		List<DraggableItemData> itemsWithoutSurface = new List<DraggableItemData>();
		foreach (DraggableItemData draggableItemData in AllDraggableObjectsInScene)
		{
			if (draggableItemData.gameObject.transform.parent == null || draggableItemData.gameObject.transform.parent.GetComponent<Surface>() == null)
			{
				itemsWithoutSurface.Add(draggableItemData);
			}
		}
		
		foreach (DraggableItemData draggableItemData in itemsWithoutSurface)
		{
			if (draggableItemData.transform.parent != null && draggableItemData.transform.parent.GetComponent<DraggableGift>())
			{
				continue;
			}
			
			Debug.Log(draggableItemData + " will drop down to nearest surface");
			draggableItemData.gameObject.GetComponent<DraggableItem>().DropDownToNearestSurface(false, null);
		}
	}
	
	/// <summary>
	/// For each sidewalk record also listed in this scene's CharactersWithItemsInScene, the item
	/// returns to the room. An origin of "Sidewalk" becomes this scene's name. The item joins the
	/// scene list and leaves the sidewalk list.
	/// </summary>
	private void MoveCharactersFromSidewalkToRoom()
	{
		foreach (TravelObjectData tod in persistentData.ObjectsOnSidewalk)
		{
			if (currentSceneData.CharactersWithItemsInScene.Find((TravelObjectData c) => c.UniqueID == tod.UniqueID) == null)
			{
				continue;
			}
			if (!AllObjectsInScene.ContainsKey(tod.UniqueID))
			{
				Debug.LogError("ERROR! " + tod.UniqueID + " doesn't exist in AllObjectsInScene");
			}
			else if (!(AllObjectsInScene[tod.UniqueID].itemData is DraggableItemData))
			{
				Debug.LogError("ERROR! ItemData for " + tod.UniqueID + " is not a DraggableItemData");
			}
			else
			{
				DraggableItemData draggableItemData = (DraggableItemData)AllObjectsInScene[tod.UniqueID].itemData;
				if (draggableItemData.originalScene == "Sidewalk")
				{
					draggableItemData.originalScene = currentSceneData.SceneName;
				}
				
				if (!AllDraggableObjectsInScene.Contains(draggableItemData))
				{
					AllDraggableObjectsInScene.Add(draggableItemData);
				}
				
				ObjectsOnSidewalk.Remove(draggableItemData);
				
				// GetComponentsInChildren includes the root itself, which is why the root is
				// skipped below. Children that are listed themselves are handled by the outer
				// loop.
				DraggableItemData[] componentsInChildren = draggableItemData.gameObject.GetComponentsInChildren<DraggableItemData>();
				for (int i = 0; i < componentsInChildren.Length; i++)
				{
					DraggableItemData childItemData = componentsInChildren[i];
					if (childItemData == draggableItemData)
					{
						continue;
					}
					if (currentSceneData.CharactersWithItemsInScene.Find((TravelObjectData s) => s.UniqueID == childItemData.uniqueID) != null)
					{
						continue;
					}
					HandleObjectSceneArrival(childItemData);
				}
			}
		}
	}
	
	/// <summary>
	/// An ID found in RemovedObjects means the item came home, so its removal record is dropped.
	/// Otherwise the item is foreign: it is marked as added here, and its origin scene gets one
	/// removal record. The item must be a DraggableItemData in AllObjectsInScene, or the casts
	/// below throw.
	/// </summary>
	private void HandleObjectSceneArrival(DraggableItemData itemData)
	{
		if (!AllObjectsInScene.ContainsKey(itemData.uniqueID))
		{
			Debug.LogError("ERROR! " + itemData.uniqueID + " doesn't exist in AllObjectsInScene");
			return;
		}
		
		if (RemovedObjects.Find((TravelObjectData s) => s.UniqueID == itemData.uniqueID) != null)
		{
			RemovedObjects.Remove(RemovedObjects.Find((TravelObjectData s) => s.UniqueID == itemData.uniqueID));
		}
		else
		{
			if (!AddedObjects.Contains(itemData.uniqueID))
			{
				AddedObjects.Add(itemData.uniqueID);
			}
			
			// If originalScene names no stored scene, no removal record is written anywhere.
			SceneData sceneData = persistentData.SceneDatas.Find((SceneData e) => e.SceneName == itemData.originalScene);
			if (sceneData != null)
			{
				if (sceneData.RemovedTravelObjectDatas.Find((TravelObjectData s) => s.UniqueID == itemData.uniqueID) == null)
				{
					sceneData.RemovedTravelObjectDatas.Add(AllObjectsInScene[itemData.uniqueID].tod);
				}
			}
		}
		
		if (!AllDraggableObjectsInScene.Contains((DraggableItemData)AllObjectsInScene[itemData.uniqueID].itemData))
		{
			AllDraggableObjectsInScene.Add((DraggableItemData)AllObjectsInScene[itemData.uniqueID].itemData);
		}
		
		ObjectsOnSidewalk.Remove((DraggableItemData)AllObjectsInScene[itemData.uniqueID].itemData);
	}
	
	/// <summary>
	/// An item from another stored scene only stops being added here. An item that belongs here, or
	/// whose origin is not a stored scene, is recorded in RemovedObjects once. Either way, it moves
	/// from the scene list to the sidewalk list.
	/// </summary>
	private void HandleObjectSceneDeparture(DraggableItemData itemData)
	{
		SceneData sceneData = persistentData.SceneDatas.Find((SceneData e) => e.SceneName == itemData.originalScene);
		if (sceneData != null && sceneData.SceneName != Application.loadedLevelName)
		{
			AddedObjects.Remove(itemData.uniqueID);
		}
		else
		{
			if (!AllObjectsInScene.ContainsKey(itemData.uniqueID))
			{
				Debug.LogError("ERROR!! " + itemData.uniqueID + " doesn't exist in AllObjectsInScene");
				return;
			}
			
			TravelObjectData tod = AllObjectsInScene[itemData.uniqueID].tod;
			// A separate record is built field by field, with a new CombinedFrom list, so later
			// in-place SaveData writes to the live tod leave it unchanged. Fields not copied keep
			// their defaults.
			TravelObjectData removedTod = new TravelObjectData();
			removedTod.Name = tod.Name;
			removedTod.UniqueID = tod.UniqueID;
			removedTod.OriginalScene = tod.OriginalScene;
			removedTod.xPos = tod.xPos;
			removedTod.yPos = tod.yPos;
			removedTod.zPos = tod.zPos;
			removedTod.PrefabPath = tod.PrefabPath;
			removedTod.TexturePath = tod.TexturePath;
			removedTod.Parent = tod.Parent;
			removedTod.CombinedFrom = new List<string>(tod.CombinedFrom);
			
			// CombinedFrom is flat, in the form parentID, parentScene, parentID, parentScene; more
			// than two entries means more than one parent pair.
			if (removedTod.CombinedFrom.Count > 2)
			{
				Debug.LogError("ERROR!!!! Combined from list is too long for " + removedTod.UniqueID);
			}
			
			if (RemovedObjects.Find((TravelObjectData s) => s.UniqueID == removedTod.UniqueID) == null)
			{
				RemovedObjects.Add(removedTod);
			}
		}
		
		AllDraggableObjectsInScene.Remove(itemData);
		ObjectsOnSidewalk.Add(itemData);
	}
	
	/// <summary>
	/// Registers a runtime-created object in this scene. Its texture folder is derived and the
	/// resolution folder is normalised to "_SUFFIX/", matching the seeded sidewalk paths. The
	/// object is then listed as added and indexed with a fresh record.
	/// </summary>
	public void HandleObjectSceneAddition(DraggableItem item, string prefabPath)
	{
		string sceneName = Application.loadedLevelName;
		DraggableItemData draggableItemData = item.gameObject.AddComponent<DraggableItemData>();
		draggableItemData.prefabPath = prefabPath;
		draggableItemData.originalScene = sceneName;
		
		if (item.gameObject.GetComponent<SpriteTextureLoader>() != null)
		{
			// Removing the sprite name leaves the folder. For example, "Graphics/Items_hd/Sheet"
			// with spriteName "Sheet" gives "Graphics/Items_hd/", and the lines below turn that
			// into "Graphics/Items_SUFFIX/".
			draggableItemData.texturePath = item.gameObject.GetComponent<SpriteTextureLoader>().spritePath.Replace(item.gameObject.GetComponent<SpriteTextureLoader>().spriteName, string.Empty);
		}
		
		draggableItemData.texturePath = draggableItemData.texturePath.Replace("_sd/", "_SUFFIX/");
		draggableItemData.texturePath = draggableItemData.texturePath.Replace("_hd/", "_SUFFIX/");
		draggableItemData.texturePath = draggableItemData.texturePath.Replace("_iPadhd/", "_SUFFIX/");
		
		// The default ID is scene_name_x_y_z. Characters and hats get position-free IDs instead,
		// so the same object keeps one ID in every scene.
		string uniqueID = sceneName + "_" + item.gameObject.name + "_" + item.gameObject.transform.position.x + "_" + item.gameObject.transform.position.y + "_" + item.gameObject.transform.position.z;
		if (item.gameObject.GetComponent<DraggableCharacter>() != null)
		{
			uniqueID = "Character_" + item.gameObject.name;
		}
		else if (item.gameObject.GetComponent<DraggableHat>() != null)
		{
			uniqueID = "Accessory_" + item.gameObject.name;
		}
		
		// On a collision, a random integer from 10 to 99999 is appended. A second collision
		// aborts, leaving the new component attached but unregistered.
		if (AllObjectsInScene.ContainsKey(uniqueID))
		{
			uniqueID = uniqueID + "_" + UnityEngine.Random.Range(10, 100000);
			if (AllObjectsInScene.ContainsKey(uniqueID))
			{
				Debug.LogError("ERROR! UniqueId " + uniqueID + " already exists, aborting!");
				return;
			}
		}
		
		draggableItemData.uniqueID = uniqueID;
		
		ItemInScene itemInScene = new ItemInScene();
		itemInScene.itemData = draggableItemData;
		itemInScene.tod = CreateTravelObjectDataForItemData(draggableItemData);
		
		AddedObjects.Add(draggableItemData.uniqueID);
		AllDraggableObjectsInScene.Add(draggableItemData);
		AllObjectsInScene.Add(draggableItemData.uniqueID, itemInScene);
	}
	
	/// <summary>
	/// Called when an item is thrown away. With shouldSpawnAgain, the origin scene forgets the
	/// item's removal so the original reappears there. Without it, foreign added items lose both
	/// their added and removed records in their origin, while other foreign items get a removal
	/// record there. A local added item loses its removal entry; a local original one gains one.
	/// </summary>
	public void HandleObjectSceneRemoval(DraggableItemData itemData, bool shouldSpawnAgain)
	{
		if (!AllObjectsInScene.ContainsKey(itemData.uniqueID))
		{
			Debug.LogError("ERROR! " + itemData.uniqueID + " doesn't exist in AllObjectsInScene");
			return;
		}
		
		SceneData sceneData = persistentData.SceneDatas.Find((SceneData e) => e.SceneName == itemData.originalScene);
		if (sceneData != null)
		{
			if (shouldSpawnAgain)
			{
				if (sceneData != currentSceneData)
				{
					// Find returns null when nothing matches, and List.Remove(null) then removes
					// nothing.
					sceneData.RemovedTravelObjectDatas.Remove(sceneData.RemovedTravelObjectDatas.Find((TravelObjectData s) => s.UniqueID == itemData.uniqueID));
				}
				else
				{
					RemovedObjects.Remove(RemovedObjects.Find((TravelObjectData s) => s.UniqueID == itemData.uniqueID));
				}
			}
			else if (sceneData != currentSceneData)
			{
				if (sceneData.AddedTravelObjectDatas.Find((TravelObjectData s) => s.UniqueID == itemData.uniqueID) != null)
				{
					sceneData.AddedTravelObjectDatas.Remove(sceneData.AddedTravelObjectDatas.Find((TravelObjectData s) => s.UniqueID == itemData.uniqueID));
					if (sceneData.RemovedTravelObjectDatas.Find((TravelObjectData s) => s.UniqueID == itemData.uniqueID) != null)
					{
						sceneData.RemovedTravelObjectDatas.Remove(sceneData.RemovedTravelObjectDatas.Find((TravelObjectData s) => s.UniqueID == itemData.uniqueID));
					}
				}
				else if (sceneData.RemovedTravelObjectDatas.Find((TravelObjectData s) => s.UniqueID == itemData.uniqueID) == null)
				{
					sceneData.RemovedTravelObjectDatas.Add(AllObjectsInScene[itemData.uniqueID].tod);
				}
			}
			else if (AddedObjects.Contains(itemData.uniqueID))
			{
				if (RemovedObjects.Find((TravelObjectData s) => s.UniqueID == itemData.uniqueID) != null)
				{
					RemovedObjects.Remove(RemovedObjects.Find((TravelObjectData s) => s.UniqueID == itemData.uniqueID));
				}
			}
			else if (RemovedObjects.Find((TravelObjectData s) => s.UniqueID == AllObjectsInScene[itemData.uniqueID].tod.UniqueID) == null)
			{
				RemovedObjects.Add(AllObjectsInScene[itemData.uniqueID].tod);
			}
		}
		else
		{
			Debug.LogError("Couldn't find scene data for " + sceneData);
		}
		
		if (AddedObjects.Contains(itemData.uniqueID))
		{
			AddedObjects.Remove(itemData.uniqueID);
		}
		
		AllDraggableObjectsInScene.Remove(itemData);
		ObjectsOnSidewalk.Remove(itemData);
		
		if (shouldSpawnAgain)
		{
			// Each pair is parentID, parentScene. The parents' removal records are dropped so the
			// ingredients reappear where they came from, or here if their scene is current or
			// unknown.
			foreach (List<string> parentPair in itemData.combinedFrom)
			{
				if (parentPair.Count > 2)
				{
					Debug.LogError("ERROR!!!! Combined from list is too long for " + itemData.uniqueID);
				}
				
				string parentID = parentPair[0];
				string parentScene = parentPair[1];
				SceneData parentSceneData = persistentData.SceneDatas.Find((SceneData e) => e.SceneName == parentScene);
				if (parentSceneData != null && parentSceneData != currentSceneData)
				{
					parentSceneData.RemovedTravelObjectDatas.Remove(parentSceneData.RemovedTravelObjectDatas.Find((TravelObjectData s) => s.UniqueID == parentID));
				}
				else
				{
					RemovedObjects.Remove(RemovedObjects.Find((TravelObjectData s) => s.UniqueID == parentID));
				}
			}
			
			if (itemData.combinedFrom.Count > 2)
			{
				Debug.LogError("ERROR!!!! Combined from list is too long for " + itemData.uniqueID);
			}
		}
	}
	
	/// <summary>
	/// Returns the existing component when the ID is already indexed. If the record names a
	/// non-empty parent that differs from the one stored, that parent and position are copied onto
	/// the stored tod. Otherwise it loads the prefab, applies textures, and registers the object
	/// and its direct children. It returns null if the prefab cannot be loaded.
	/// </summary>
	private DraggableItemData CreateTravelObject(TravelObjectData travelObjectData)
	{
		System.GC.Collect();
		if (AllObjectsInScene.ContainsKey(travelObjectData.UniqueID))
		{
			ItemInScene itemInScene = AllObjectsInScene[travelObjectData.UniqueID];
			if (travelObjectData.Parent.Length > 0 && itemInScene.tod.Parent != travelObjectData.Parent)
			{
				itemInScene.tod.Parent = travelObjectData.Parent;
				itemInScene.tod.xPos = travelObjectData.xPos;
				itemInScene.tod.yPos = travelObjectData.yPos;
				itemInScene.tod.zPos = travelObjectData.zPos;
			}
			return (DraggableItemData)AllObjectsInScene[travelObjectData.UniqueID].itemData;
		}
		
		// Resources paths are relative and have no extension. For example,
		// "Assets/Resources/Prefabs/Characters/X" becomes "Prefabs/Characters/X".
		UnityEngine.Object prefab = Resources.Load<GameObject>(travelObjectData.PrefabPath.Replace("Assets/Resources/", string.Empty).Replace(".prefab", string.Empty));
		if (!prefab)
		{
			Debug.LogError("Could not load prefab " + travelObjectData.PrefabPath + " for: " + travelObjectData.UniqueID);
			return null;
		}
		
		GameObject gameObject = UnityEngine.Object.Instantiate(prefab) as GameObject;
		// Unity appends "(Clone)" to instantiated names. Removing it keeps names, and the child
		// IDs built from them, equal to those of authored objects.
		gameObject.name = gameObject.name.Replace("(Clone)", string.Empty);
		
		SpriteRenderer[] componentsInChildren = gameObject.GetComponentsInChildren<SpriteRenderer>();
		foreach (SpriteRenderer spriteRenderer in componentsInChildren)
		{
			// Renderers on the root, or on children without their own ItemData, get a texture
			// loader. Children carrying ItemData are left alone.
			if (spriteRenderer == gameObject.GetComponent<SpriteRenderer>() || spriteRenderer.gameObject.GetComponent<ItemData>() == null)
			{
				SpriteTextureLoader spriteTextureLoader = spriteRenderer.gameObject.AddComponent<SpriteTextureLoader>();
				spriteTextureLoader.spriteRenderer = spriteRenderer;
				
				if (travelObjectData.TexturePath == null || travelObjectData.TexturePath == string.Empty)
				{
					Debug.LogError("ERROR! Texture path for " + spriteRenderer.gameObject.name + " is null! (In CreateTravelObject)");
				}
				
				spriteTextureLoader.spritePath = travelObjectData.TexturePath;
				if (spriteRenderer.sprite != null)
				{
					spriteTextureLoader.spriteName = spriteRenderer.sprite.name;
				}
				else
				{
					spriteTextureLoader.spriteName = spriteRenderer.gameObject.name;
				}
				
				// The stored path is tried as given first. If LoadSprite reports failure, it is
				// retried with the sprite name appended, which covers records that store only a
				// folder, such as those made by HandleObjectSceneAddition.
				if (!spriteTextureLoader.LoadSprite())
				{
					spriteTextureLoader.spritePath = travelObjectData.TexturePath + spriteTextureLoader.spriteName;
					spriteTextureLoader.LoadSprite();
				}
			}
		}
		
		// Set before any parent is assigned. LoadDataForItem later reparents the object and sets
		// localPosition again from the record.
		gameObject.transform.localPosition = new Vector3(travelObjectData.xPos, travelObjectData.yPos, travelObjectData.zPos);
		
		DraggableItemData draggableItemData = gameObject.AddComponent<DraggableItemData>();
		draggableItemData.texturePath = travelObjectData.TexturePath;
		draggableItemData.prefabPath = travelObjectData.PrefabPath;
		draggableItemData.originalScene = travelObjectData.OriginalScene;
		draggableItemData.uniqueID = travelObjectData.UniqueID;
		draggableItemData.name = travelObjectData.Name;
		
		ItemInScene newItemInScene = new ItemInScene();
		newItemInScene.itemData = draggableItemData;
		newItemInScene.tod = travelObjectData;
		AllObjectsInScene.Add(draggableItemData.uniqueID, newItemInScene);
		
		// Iterating a Transform visits only its direct children. Each child is indexed by name
		// plus world position, or by bare name under a character, so seeded accessory parents such
		// as Character_<name>_Head can resolve to it.
		foreach (Transform child in gameObject.transform)
		{
			if (child.gameObject.name == "PivotTransforms")
			{
				continue;
			}
			
			ItemData itemData = child.gameObject.AddComponent<ItemData>();
			string childID = child.gameObject.name + "_" + child.position.x + "_" + child.position.y + "_" + child.position.z;
			if (gameObject.GetComponent<DraggableCharacter>() != null)
			{
				childID = child.gameObject.name;
			}
			
			itemData.uniqueID = childID;
			itemData.texturePath = travelObjectData.TexturePath;
			
			ItemInScene childItemInScene = new ItemInScene();
			childItemInScene.itemData = itemData;
			// An existing entry with the same ID is overwritten, so the most recently created
			// child wins.
			if (!AllObjectsInScene.ContainsKey(itemData.uniqueID))
			{
				AllObjectsInScene.Add(itemData.uniqueID, childItemInScene);
			}
			else
			{
				AllObjectsInScene[itemData.uniqueID] = childItemInScene;
			}
		}
		
		return draggableItemData;
	}
	
	/// <summary>
	/// If the ID is not indexed, the record is dropped from RemovedObjects, unless the ID is among
	/// this scene's added records or on the sidewalk. Indexed entries are destroyed only if their
	/// component is a DraggableItemData; other entries just log a warning.
	/// </summary>
	private void DestroyTravelObject(TravelObjectData travelObjectData)
	{
		if (!AllObjectsInScene.ContainsKey(travelObjectData.UniqueID))
		{
			if (currentSceneData.AddedTravelObjectDatas.Find((TravelObjectData s) => s.UniqueID == travelObjectData.UniqueID) == null && persistentData.ObjectsOnSidewalk.Find((TravelObjectData s) => s.UniqueID == travelObjectData.UniqueID) == null)
			{
				RemovedObjects.Remove(travelObjectData);
			}
			return;
		}
		
		if (AllObjectsInScene[travelObjectData.UniqueID].itemData == null)
		{
			Debug.LogWarning("itemData for " + travelObjectData.UniqueID + " in AllObjectsInScene is null");
			return;
		}
		
		if (!(AllObjectsInScene[travelObjectData.UniqueID].itemData is DraggableItemData))
		{
			Debug.LogWarning("itemData for " + travelObjectData.UniqueID + " is not a DraggableItemData: " + AllObjectsInScene[travelObjectData.UniqueID].itemData);
			return;
		}
		
		DraggableItemData draggableItemData = (DraggableItemData)AllObjectsInScene[travelObjectData.UniqueID].itemData;
		// A Unity object converts to false once it has been destroyed, so an already-destroyed
		// item is not unregistered again.
		if (draggableItemData)
		{
			AllDraggableObjectsInScene.Remove(draggableItemData);
			AllObjectsInScene.Remove(draggableItemData.uniqueID);
			SafelyDestroyItem(draggableItemData);
		}
	}
	
	/// <summary>
	/// Destroying a GameObject also destroys its children. Nested draggables are therefore detached
	/// first so they survive. Animations are cancelled and any light source is unregistered before
	/// the object goes.
	/// </summary>
	private void SafelyDestroyItem(ItemData itemData)
	{
		if (itemData.gameObject.GetComponent<DraggableItem>() != null)
		{
			itemData.gameObject.GetComponent<DraggableItem>().CancelAllAnimations();
		}
		
		foreach (DraggableItem draggableItem in itemData.gameObject.GetComponentsInChildren<DraggableItem>())
		{
			if (draggableItem == itemData.gameObject.GetComponent<DraggableItem>())
			{
				continue;
			}
			draggableItem.gameObject.transform.parent = null;
		}
		
		if (itemData.gameObject.GetComponent<LightSource>() != null && LightManager.Instance != null)
		{
			LightManager.Instance.removeLight(itemData.gameObject.GetComponent<LightSource>());
		}
		
		UnityEngine.Object.Destroy(itemData.gameObject);
	}
	
	/// <summary>
	/// If saving throws, the save file is reset rather than left partly written by this call.
	/// </summary>
	public void OnLeaveScene()
	{
		try
		{
			SaveDataForObjectsInScene();
			persistentData.Save(path);
		}
		catch (Exception e)
		{
			Debug.LogError("Failed to save data for objects in scene: " + e);
			ClearPersistentData();
		}
	}
	
	public void ClearPersistentData()
	{
		Debug.Log("Clear persistent data");
		persistentData = new PersistentData();
		persistentData.VersionNumber = currentVersionNumber;
		persistentData.Save(path);
	}
	
	/// <summary>
	/// Sidewalk items are loaded too, so the ones created in SetupHandler receive their parents and
	/// flags.
	/// </summary>
	private void LoadDataForObjectsInScene()
	{
		foreach (DraggableItemData itemData in AllDraggableObjectsInScene)
		{
			LoadDataForItem(itemData);
		}
		
		foreach (ItemData itemData in StaticObjectsInScene)
		{
			LoadDataForItem(itemData);
		}
		
		foreach (DraggableItemData itemData in ObjectsOnSidewalk)
		{
			LoadDataForItem(itemData);
		}
	}
	
	/// <summary>
	/// For a character or item left in this scene, the record from CharactersWithItemsInScene
	/// replaces tod, and the texture path is copied from whichever side has one. A still-null tod
	/// is snapshotted from the object. The item is then reparented by ID, positioned, and given its
	/// pairs and flags.
	/// </summary>
	private void LoadDataForItem(ItemData itemData)
	{
		if (itemData == null)
		{
			Debug.LogError("Error! ItemData is null!");
			return;
		}
		
		if (!AllObjectsInScene.ContainsKey(itemData.uniqueID))
		{
			Debug.LogError("Error! " + itemData.uniqueID + " doesn't exist in AllObjectsInScene");
			return;
		}
		
		ItemInScene itemInScene = AllObjectsInScene[itemData.uniqueID];
		if (currentSceneData.CharactersWithItemsInScene.Find((TravelObjectData s) => s.UniqueID == itemData.uniqueID) != null)
		{
			itemInScene.tod = currentSceneData.CharactersWithItemsInScene.Find((TravelObjectData s) => s.UniqueID == itemData.uniqueID);
			if (itemInScene.tod.TexturePath != null && itemInScene.tod.TexturePath != string.Empty)
			{
				itemData.texturePath = itemInScene.tod.TexturePath;
			}
			else
			{
				itemInScene.tod.TexturePath = itemData.texturePath;
			}
			
			if (itemData.gameObject.GetComponent<SpriteRenderer>() != null && (itemData.texturePath == null || itemData.texturePath == string.Empty))
			{
				Debug.LogError("TexturePath for " + itemData.gameObject.name + " is null! (In LoadDataForItem)");
			}
		}
		
		if (itemInScene.tod == null)
		{
			itemInScene.tod = CreateTravelObjectDataForItemData(itemData);
		}
		
		if (itemInScene.tod.Parent != null && itemInScene.tod.Parent.Length > 0)
		{
			if (AllObjectsInScene.ContainsKey(itemInScene.tod.Parent))
			{
				itemData.transform.parent = AllObjectsInScene[itemInScene.tod.Parent].itemData.transform;
			}
			else
			{
				Debug.LogError(itemInScene.tod.Parent + " doesn't exist in AllObjectsInScene");
			}
		}
		else
		{
			// With no parent stored, the object keeps its current parent, and the position below
			// is applied relative to it.
			Debug.LogError(itemInScene.tod.UniqueID + " doesn't have a parent!");
		}
		
		itemData.transform.localPosition = new Vector3(itemInScene.tod.xPos, itemInScene.tod.yPos, itemInScene.tod.zPos);
		
		if (itemData is DraggableItemData)
		{
			((DraggableItemData)itemData).combinedFrom.Clear();
			
			// The flat list [id0, scene0, id1, scene1] becomes [[id0, scene0], [id1, scene1]]. The
			// stored list must hold an even number of entries.
			for (int i = 0; i < itemInScene.tod.CombinedFrom.Count; i += 2)
			{
				List<string> parentPair = new List<string>();
				parentPair.Add(itemInScene.tod.CombinedFrom[i]);
				parentPair.Add(itemInScene.tod.CombinedFrom[i + 1]);
				((DraggableItemData)itemData).combinedFrom.Add(parentPair);
			}
			
			if (((DraggableItemData)itemData).combinedFrom.Count > 2)
			{
				Debug.LogError("ERROR!!!! Combined from list is too long for " + itemData.uniqueID);
			}
		}
		
		if (itemData.gameObject.GetComponent<Character>() != null)
		{
			itemData.gameObject.GetComponent<Character>().isSleeping = itemInScene.tod.IsSleeping;
			itemData.gameObject.GetComponent<Character>().isSittingDown = itemInScene.tod.IsSittingDown;
		}
		
		if (itemData.gameObject.GetComponent<BaseToggleSprite>() != null)
		{
			itemData.gameObject.GetComponent<BaseToggleSprite>().hasBeenToggled = itemInScene.tod.AnimationHasBeenToggled;
			if (itemData.gameObject.GetComponent<TappableDoorItem>() != null)
			{
				itemData.gameObject.GetComponent<TappableDoorItem>().isOpen = itemData.gameObject.GetComponent<BaseToggleSprite>().hasBeenToggled;
				itemData.gameObject.GetComponent<TappableDoorItem>().setDoorCollider();
			}
		}
		
		if (itemData.gameObject.GetComponent<DraggableGift>() != null)
		{
			itemData.gameObject.GetComponent<DraggableGift>().hasBeenUnwrapped = itemInScene.tod.UnwrappedGift;
		}
		
		if (itemData.gameObject.GetComponent<LightSource>() != null)
		{
			itemData.gameObject.GetComponent<LightSource>().currentBrightness = itemInScene.tod.CurrentBrightness;
		}
		
		if (itemData.gameObject.GetComponent<BlinkingTappableLamp>() != null)
		{
			itemData.gameObject.GetComponent<BlinkingTappableLamp>().hasBeenFixed = itemInScene.tod.LightHasBeenFixed;
		}
		
		if (itemData.gameObject.GetComponent<DrinkContainerSurface>() != null)
		{
			itemData.gameObject.GetComponent<DrinkContainerSurface>().numberOfDrinkServings = itemInScene.tod.NumberOfDrinkServings;
		}
		
		if (itemData.gameObject.GetComponent<DrinkContainerSurface>() != null)
		{
			itemData.gameObject.GetComponent<DrinkContainerSurface>().liquidColor = new Color(itemInScene.tod.LiquidColorR, itemInScene.tod.LiquidColorG, itemInScene.tod.LiquidColorB, itemInScene.tod.LiquidColorA);
		}
		
		if (itemData.gameObject.GetComponent<GeneralItem>() != null)
		{
			itemData.gameObject.GetComponent<GeneralItem>().isCooked = itemInScene.tod.IsCooked;
		}
	}
	
	/// <summary>
	/// Characters in the room, and everything they hold, are recorded in CharactersWithItemsInScene
	/// and moved to the sidewalk list. That way they travel with the sidewalk and are restored here
	/// by MoveCharactersFromSidewalkToRoom. The scene's lists are then cleared and rebuilt from the
	/// in-memory state.
	/// </summary>
	private void SaveDataForObjectsInScene()
	{
		if (currentSceneData == null)
		{
			return;
		}
		
		currentSceneData.CameraPosition = Camera.main.transform.position.x;
		foreach (DraggableItemData draggableItemData in AllDraggableObjectsInScene)
		{
			if (draggableItemData.gameObject.GetComponent<DraggableItem>() != null)
			{
				draggableItemData.gameObject.GetComponent<DraggableItem>().CancelAllAnimations();
			}
		}
		
		currentSceneData.CharactersWithItemsInScene.Clear();
		foreach (DraggableItemData draggableItemData in AllDraggableObjectsInScene)
		{
			if (draggableItemData.gameObject.GetComponent<DraggableCharacter>() != null)
			{
				// Inactive children are included, and so is the character itself. Every record is
				// created fresh for this save.
				foreach (DraggableItemData childItemData in draggableItemData.gameObject.GetComponentsInChildren<DraggableItemData>(true))
				{
					currentSceneData.CharactersWithItemsInScene.Add(CreateTravelObjectDataForItemData(childItemData));
					
					if (childItemData.gameObject.GetComponent<DraggableCharacter>() != null)
					{
						// A character that is not nested in another character is put under
						// sidewalkSurface, so sidewalkSurface must have been found in Start.
						if (childItemData.gameObject.transform.parent == null || childItemData.gameObject.transform.parent.GetComponent<DraggableCharacter>() == null)
						{
							childItemData.gameObject.transform.parent = sidewalkSurface.transform;
						}
					}
				}
			}
		}
		
		foreach (TravelObjectData travelObjectData in currentSceneData.CharactersWithItemsInScene)
		{
			if (!AllObjectsInScene.ContainsKey(travelObjectData.UniqueID))
			{
				Debug.LogError("ERROR! " + travelObjectData.UniqueID + " doesn't exist in AllObjectsInScene");
			}
			else
			{
				AllDraggableObjectsInScene.Remove((DraggableItemData)AllObjectsInScene[travelObjectData.UniqueID].itemData);
				ObjectsOnSidewalk.Add((DraggableItemData)AllObjectsInScene[travelObjectData.UniqueID].itemData);
			}
		}
		
		// Whatever other methods wrote directly into this scene's lists during play is replaced
		// here by the contents of the in-memory lists.
		currentSceneData.DraggableObjectsInScene.Clear();
		currentSceneData.StaticObjectsInScene.Clear();
		currentSceneData.AddedTravelObjectDatas.Clear();
		currentSceneData.RemovedTravelObjectDatas.Clear();
		persistentData.ObjectsOnSidewalk.Clear();
		
		foreach (DraggableItemData itemData in AllDraggableObjectsInScene)
		{
			// SaveDataForObject updates each indexed tod in place. Added entries that refer to the
			// same tod instances therefore carry the new values too.
			currentSceneData.DraggableObjectsInScene.Add(SaveDataForObject(itemData));
		}
		
		foreach (ItemData itemData in StaticObjectsInScene)
		{
			currentSceneData.StaticObjectsInScene.Add(SaveDataForObject(itemData));
		}
		
		foreach (string key in AddedObjects)
		{
			if (!AllObjectsInScene.ContainsKey(key))
			{
				Debug.LogError("ERROR! " + key + " doesn't exist in AllObjectsInScene");
			}
			else
			{
				currentSceneData.AddedTravelObjectDatas.Add(AllObjectsInScene[key].tod);
			}
		}
		
		// Entries are de-duplicated by ID, since RemovedObjects can hold separate record instances
		// with the same ID.
		foreach (TravelObjectData tod in RemovedObjects)
		{
			if (currentSceneData.RemovedTravelObjectDatas.Find((TravelObjectData s) => s.UniqueID == tod.UniqueID) == null)
			{
				currentSceneData.RemovedTravelObjectDatas.Add(tod);
			}
		}
		
		// Sidewalk items are saved with sleeping and sitting flags cleared, so they arrive upright
		// in the next scene.
		foreach (DraggableItemData itemData in ObjectsOnSidewalk)
		{
			TravelObjectData travelObjectData = SaveDataForObject(itemData);
			travelObjectData.IsSleeping = false;
			travelObjectData.IsSittingDown = false;
			persistentData.ObjectsOnSidewalk.Add(travelObjectData);
		}
	}
	
	/// <summary>
	/// Fills the given record from the live object and returns it, or returns null if the item or
	/// its GameObject is gone. Parent is the parent's ItemData uniqueID, or empty if there is none.
	/// Draggable items also store the prefab, origin, and flattened combinedFrom pairs.
	/// </summary>
	private TravelObjectData SaveData(ItemData itemData, TravelObjectData tod)
	{
		if (itemData == null)
		{
			Debug.LogError("ERROR! ItemData for " + tod.UniqueID + " is null");
			return null;
		}
		
		// Unity's equality check treats a destroyed GameObject as null.
		if (itemData.gameObject == null)
		{
			Debug.LogError("ERROR! GameObject for " + itemData.uniqueID + " is null");
			return null;
		}
		
		tod.xPos = itemData.transform.localPosition.x;
		tod.yPos = itemData.transform.localPosition.y;
		tod.zPos = itemData.transform.localPosition.z;
		tod.Name = itemData.gameObject.name;
		tod.UniqueID = itemData.uniqueID;
		
		if (itemData.gameObject.GetComponent<SpriteRenderer>() != null && (itemData.texturePath == null || itemData.texturePath == string.Empty))
		{
			Debug.LogError("ERROR! TexturePath for " + itemData.gameObject.name + " is null! (In SaveData)");
		}
		
		tod.TexturePath = itemData.texturePath;
		if (itemData.transform.parent && itemData.transform.parent.gameObject.GetComponent<ItemData>())
		{
			tod.Parent = itemData.transform.parent.gameObject.GetComponent<ItemData>().uniqueID;
		}
		else
		{
			tod.Parent = string.Empty;
		}
		
		if (itemData.gameObject.GetComponent<Character>() != null)
		{
			tod.IsSleeping = itemData.gameObject.GetComponent<Character>().isSleeping;
			tod.IsSittingDown = itemData.gameObject.GetComponent<Character>().isSittingDown;
		}
		
		if (itemData.gameObject.GetComponent<BaseToggleSprite>() != null)
		{
			tod.AnimationHasBeenToggled = itemData.gameObject.GetComponent<BaseToggleSprite>().hasBeenToggled;
		}
		
		if (itemData.gameObject.GetComponent<DraggableGift>() != null)
		{
			tod.UnwrappedGift = itemData.gameObject.GetComponent<DraggableGift>().hasBeenUnwrapped;
		}
		
		if (itemData.gameObject.GetComponent<LightSource>() != null)
		{
			if (itemData.gameObject.GetComponent<FadableLightSource>() != null)
			{
				// Fading lights store the brightness they are heading to, so a save made mid-fade
				// restores the end state.
				tod.CurrentBrightness = itemData.gameObject.GetComponent<FadableLightSource>().GetTargetBrightness();
			}
			else
			{
				tod.CurrentBrightness = itemData.gameObject.GetComponent<LightSource>().currentBrightness;
			}
		}
		
		if (itemData.gameObject.GetComponent<BlinkingTappableLamp>() != null)
		{
			tod.LightHasBeenFixed = itemData.gameObject.GetComponent<BlinkingTappableLamp>().hasBeenFixed;
		}
		
		if (itemData.gameObject.GetComponent<DrinkContainerSurface>() != null)
		{
			tod.NumberOfDrinkServings = itemData.gameObject.GetComponent<DrinkContainerSurface>().numberOfDrinkServings;
		}
		
		if (itemData.gameObject.GetComponent<DrinkContainerSurface>() != null)
		{
			tod.LiquidColorR = itemData.gameObject.GetComponent<DrinkContainerSurface>().liquidColor.r;
			tod.LiquidColorG = itemData.gameObject.GetComponent<DrinkContainerSurface>().liquidColor.g;
			tod.LiquidColorB = itemData.gameObject.GetComponent<DrinkContainerSurface>().liquidColor.b;
			tod.LiquidColorA = itemData.gameObject.GetComponent<DrinkContainerSurface>().liquidColor.a;
		}
		
		if (itemData.gameObject.GetComponent<GeneralItem>() != null)
		{
			tod.IsCooked = itemData.gameObject.GetComponent<GeneralItem>().isCooked;
		}
		
		if (itemData is DraggableItemData)
		{
			tod.PrefabPath = ((DraggableItemData)itemData).prefabPath;
			tod.OriginalScene = ((DraggableItemData)itemData).originalScene;
			tod.CombinedFrom.Clear();
			
			foreach (List<string> parentPair in ((DraggableItemData)itemData).combinedFrom)
			{
				tod.CombinedFrom.Add(parentPair[0]);
				tod.CombinedFrom.Add(parentPair[1]);
			}
			
			if (((DraggableItemData)itemData).combinedFrom.Count > 2)
			{
				Debug.LogError("ERROR!!!! Combined from list is too long for " + itemData.uniqueID);
			}
		}
		
		return tod;
	}
	
	/// <summary>
	/// Writes into the record already indexed for the item rather than creating a new one. The
	/// entry's tod must be set; LoadDataForItem ensures this for each item in the three scene
	/// lists.
	/// </summary>
	private TravelObjectData SaveDataForObject(ItemData itemData)
	{
		if (!AllObjectsInScene.ContainsKey(itemData.uniqueID))
		{
			Debug.LogError("Error! " + itemData.uniqueID + " doesn't exist in AllObjectsInScene");
			return null;
		}
		
		TravelObjectData tod = AllObjectsInScene[itemData.uniqueID].tod;
		SaveData(itemData, tod);
		return tod;
	}
	
	/// <summary>
	/// Builds the first-visit snapshot. For characters, the records of themselves and what they
	/// hold go into CharactersWithItemsInScene. Items already listed in another scene, or removed
	/// here, are skipped, and the rest are marked as originating in this scene.
	/// </summary>
	private void CreateInitialDataForObjectsInScene()
	{
		currentSceneData.CharactersWithItemsInScene.Clear();
		foreach (DraggableItemData draggableItemData in AllDraggableObjectsInScene)
		{
			currentSceneData.DraggableObjectsInScene.Add(CreateTravelObjectDataForItemData(draggableItemData));
			
			if (draggableItemData.gameObject.GetComponent<DraggableCharacter>() != null)
			{
				foreach (DraggableItemData childItemData in draggableItemData.gameObject.GetComponentsInChildren<DraggableItemData>(true))
				{
					bool listedElsewhere = false;
					foreach (SceneData sceneData in persistentData.SceneDatas)
					{
						if (sceneData != currentSceneData && sceneData.CharactersWithItemsInScene.Find((TravelObjectData s) => s.UniqueID == childItemData.uniqueID) != null)
						{
							listedElsewhere = true;
							break;
						}
					}
					
					if (currentSceneData.RemovedTravelObjectDatas.Find((TravelObjectData s) => s.UniqueID == childItemData.uniqueID) != null)
					{
						continue;
					}
					
					if (listedElsewhere)
					{
						continue;
					}
					
					TravelObjectData travelObjectData = CreateTravelObjectDataForItemData(childItemData);
					travelObjectData.OriginalScene = currentSceneData.SceneName;
					childItemData.originalScene = currentSceneData.SceneName;
					currentSceneData.CharactersWithItemsInScene.Add(travelObjectData);
				}
			}
		}
		
		foreach (ItemData item in StaticObjectsInScene)
		{
			currentSceneData.StaticObjectsInScene.Add(CreateTravelObjectDataForItemData(item));
		}
	}
	
	/// <summary>
	/// The two arrays line up by index: defaultAccessories[j] is the default accessory of
	/// characterNames[j], and "None" means no accessory. Both must have the same length and order.
	/// </summary>
	private void CreateInitialDataForObjectsOnSidewalk()
	{
		// Seeds the shared sidewalk on a fresh save: one record per character, with ID
		// Character_<name>, origin "Sidewalk" and parent SidewalkSurface, followed by one record
		// per default accessory.
		string[] characterNames = new string[]
		{
			"Anton",
			"Baby",
			"Bebis",
			"Beric",
			"Bo",
			"Dohanna",
			"Fanna",
			"Gomez",
			"Havanna",
			"Kalinka",
			"Kenta",
			"LilRiff",
			"Maki",
			"Mick",
			"MrWiz",
			"Nebula",
			"Nova",
			"StikkFigga",
			"Toppy",
			"Vera",
			"WoaMiao",
			"Pablo",
			"Mia",
			"Hisa"
		};
		string[] defaultAccessories = new string[]
		{
			"None",
			"None",
			"None",
			"Beric_Hat",
			"Store_Hat",
			"Police_Hat",
			"Fanna_Hat",
			"Gomez_Hat",
			"Havanna_Hat",
			"None",
			"Kenta_Hat",
			"LilRiff_Hat",
			"Maki_Hat",
			"None",
			"MrWiz_Hat",
			"Chef_Hat",
			"None",
			"StikkFigga_Hat",
			"None",
			"None",
			"None",
			"None",
			"None",
			"IceCream_Hat"
		};
		
		// These three lists choose the hat sheet appended to the texture path. An accessory found
		// in none keeps the bare folder, which CreateTravelObject's retry extends with the sprite
		// name.
		List<string> accessoriesInHats1 = new List<string>(new string[]
		{
			"Bo_FlowerCrown",
			"Chef_Hat",
			"Cylinder_Hat",
			"Detective_Hat",
			"Fanna_Hat",
			"Gomez_Hat",
			"Kenta_Hat",
			"MrWiz_Hat",
			"Mick_Hat",
			"Party_Hat_1",
			"StikkFigga_Hat",
			"Store_Hat"
		});
		List<string> accessoriesInHats2 = new List<string>(new string[]
		{
			"Andy_Wig",
			"Braids_Wig",
			"LilRiff_Hat",
			"Havanna_Hat",
			"Punk_Wig",
			"Sherlock_Hat",
			"Crown"
		});
		List<string> accessoriesInHats3 = new List<string>(new string[]
		{
			"Beric_Hat",
			"Floppy_Hat",
			"IceCream_Hat",
			"Party_Hat_2",
			"Rainbow_Afro_Wig",
			"Police_Hat",
			"Maki_Hat",
			"Newspaper_Hat",
			"Vera_HairBow"
		});
		
		foreach (string characterName in characterNames)
		{
			TravelObjectData travelObjectData = new TravelObjectData();
			travelObjectData.xPos = 0f;
			travelObjectData.yPos = 0f;
			travelObjectData.zPos = 0f;
			travelObjectData.Name = characterName;
			travelObjectData.PrefabPath = "Assets/Resources/Prefabs/Characters/" + characterName;
			// "_SUFFIX" is the same placeholder that HandleObjectSceneAddition writes in place of
			// the resolution folder.
			travelObjectData.TexturePath = "Graphics/Characters/" + characterName + "_SUFFIX/Character_" + characterName;
			travelObjectData.OriginalScene = "Sidewalk";
			travelObjectData.UniqueID = "Character_" + characterName;
			travelObjectData.Parent = "SidewalkSurface";
			persistentData.ObjectsOnSidewalk.Add(travelObjectData);
		}
		
		// The index j pairs each accessory with its character. For example, j = 3 gives Beric_Hat
		// with Parent "Character_" + characterNames[3] + "_Head".
		for (int j = 0; j < defaultAccessories.Length; j++)
		{
			string accessoryName = defaultAccessories[j];
			if (accessoryName == "None")
			{
				continue;
			}
			TravelObjectData travelObjectData = new TravelObjectData();
			travelObjectData.xPos = 0f;
			travelObjectData.yPos = 0f;
			travelObjectData.zPos = 0f;
			travelObjectData.Name = accessoryName;
			travelObjectData.PrefabPath = "Assets/Resources/Prefabs/Accessories/" + accessoryName;
			travelObjectData.TexturePath = "Graphics/Accessories/Hats_SUFFIX/";
			if (accessoriesInHats1.Contains(accessoryName))
			{
				travelObjectData.TexturePath += "Hats_1";
			}
			else if (accessoriesInHats2.Contains(accessoryName))
			{
				travelObjectData.TexturePath += "Hats_2";
			}
			else if (accessoriesInHats3.Contains(accessoryName))
			{
				travelObjectData.TexturePath += "Hats_3";
			}
			travelObjectData.UniqueID = "Accessory_" + accessoryName;
			travelObjectData.Parent = "Character_" + characterNames[j] + "_Head";
			// These three characters wear their accessory on the body object rather than the head.
			if (characterNames[j] == "StikkFigga" || characterNames[j] == "MrWiz" || characterNames[j] == "WoaMiao")
			{
				travelObjectData.Parent = "Character_" + characterNames[j] + "_Body";
			}
			// Each seeded accessory matches one of these checks, so each is given a stored scene
			// as its origin, unlike the characters.
			if (accessoryName == "Beric_Hat")
			{
				travelObjectData.OriginalScene = "PoliceStation";
			}
			if (accessoryName == "Store_Hat")
			{
				travelObjectData.OriginalScene = "Store";
			}
			if (accessoryName == "Police_Hat")
			{
				travelObjectData.OriginalScene = "PoliceStation";
			}
			if (accessoryName == "Fanna_Hat")
			{
				travelObjectData.OriginalScene = "FamilyHome";
			}
			if (accessoryName == "Havanna_Hat")
			{
				travelObjectData.OriginalScene = "HavannasRoom";
			}
			if (accessoryName == "Kenta_Hat")
			{
				travelObjectData.OriginalScene = "Store";
			}
			if (accessoryName == "LilRiff_Hat")
			{
				travelObjectData.OriginalScene = "FamilyHome";
			}
			if (accessoryName == "Maki_Hat")
			{
				travelObjectData.OriginalScene = "ParkWithLake";
			}
			if (accessoryName == "MrWiz_Hat")
			{
				travelObjectData.OriginalScene = "PoliceStation";
			}
			if (accessoryName == "Chef_Hat")
			{
				travelObjectData.OriginalScene = "Restaurant";
			}
			if (accessoryName == "StikkFigga_Hat")
			{
				travelObjectData.OriginalScene = "HavannasRoom";
			}
			if (accessoryName == "Gomez_Hat")
			{
				travelObjectData.OriginalScene = "Restaurant";
			}
			if (accessoryName == "IceCream_Hat")
			{
				travelObjectData.OriginalScene = "ParkWithLake";
			}
			persistentData.ObjectsOnSidewalk.Add(travelObjectData);
		}
	}
	
	/// <summary>
	/// Makes a fresh record from the item's current state, so it never shares an instance with an
	/// indexed tod.
	/// </summary>
	private TravelObjectData CreateTravelObjectDataForItemData(ItemData item)
	{
		TravelObjectData travelObjectData = new TravelObjectData();
		SaveData(item, travelObjectData);
		return travelObjectData;
	}
	
	/// <summary>
	/// Rebuilds the index from the ItemData components that FindObjectsOfType returns, which covers
	/// active objects. On duplicate IDs the first one found is kept and the others are only logged,
	/// though the draggable or static list may still include them.
	/// </summary>
	private void SetupAllObjectsInSceneDictionary()
	{
		AllObjectsInScene = new Dictionary<string, ItemInScene>();
		AllDraggableObjectsInScene = new List<DraggableItemData>();
		StaticObjectsInScene = new List<ItemData>();
		
		ItemData[] itemDatas = UnityEngine.Object.FindObjectsOfType(typeof(ItemData)) as ItemData[];
		foreach (ItemData itemData in itemDatas)
		{
			if (itemData is DraggableItemData)
			{
				AllDraggableObjectsInScene.Add((DraggableItemData)itemData);
			}
			else if (itemData.shouldBeSaved)
			{
				StaticObjectsInScene.Add(itemData);
			}
			
			if (AllObjectsInScene.ContainsKey(itemData.uniqueID))
			{
				Debug.LogError(itemData.uniqueID + " already exists");
			}
			else
			{
				ItemInScene itemInScene = new ItemInScene();
				itemInScene.itemData = itemData;
				AllObjectsInScene.Add(itemData.uniqueID, itemInScene);
			}
		}
	}
	
	/// <summary>
	/// Every draggable in the thrown hierarchy is removed. Gifts are removed without respawning;
	/// all other items respawn.
	/// </summary>
	public void ThrewAwayItem(DraggableItem item)
	{
		DraggableItemData[] componentsInChildren = item.gameObject.GetComponentsInChildren<DraggableItemData>();
		foreach (DraggableItemData draggableItemData in componentsInChildren)
		{
			bool shouldSpawnAgain = true;
			if (draggableItemData.gameObject.GetComponent<DraggableGift>() != null)
			{
				shouldSpawnAgain = false;
			}
			HandleObjectSceneRemoval(draggableItemData, shouldSpawnAgain);
		}
	}
	
	/// <summary>
	/// Does nothing if an item with the same ID is already on the sidewalk. Otherwise every
	/// draggable in the hierarchy, inactive ones included, departs this scene.
	/// </summary>
	public void OnAddedToSidewalk(DraggableItem draggableItem)
	{
		GameObject gameObject = draggableItem.gameObject;
		if (gameObject.GetComponent<DraggableItemData>() == null)
		{
			Debug.LogError("ERROR! DraggableItemData for " + gameObject.name + "is null in OnAddedToSidewalk");
			return;
		}
		
		foreach (DraggableItemData draggableItemData in ObjectsOnSidewalk)
		{
			if (draggableItemData == null)
			{
				Debug.LogError("Item in ObjectsOnSidewalk is null!");
			}
			else if (draggableItemData.uniqueID == gameObject.GetComponent<DraggableItemData>().uniqueID)
			{
				return;
			}
		}
		
		DraggableItemData[] componentsInChildren = gameObject.GetComponentsInChildren<DraggableItemData>(true);
		foreach (DraggableItemData itemData in componentsInChildren)
		{
			HandleObjectSceneDeparture(itemData);
		}
	}
	
	/// <summary>
	/// Each draggable in the hierarchy arrives here. Other scenes drop their left-character and
	/// added records for it, so it is not restored in two places.
	/// </summary>
	public void OnRemovedFromSidewalk(DraggableItem draggableItem)
	{
		GameObject gameObject = draggableItem.gameObject;
		DraggableItemData[] componentsInChildren = gameObject.GetComponentsInChildren<DraggableItemData>();
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			DraggableItemData itemData = componentsInChildren[i];
			HandleObjectSceneArrival(itemData);
			foreach (SceneData sceneData in persistentData.SceneDatas)
			{
				if (sceneData != currentSceneData && sceneData.CharactersWithItemsInScene.Find((TravelObjectData s) => s.UniqueID == itemData.uniqueID) != null)
				{
					sceneData.CharactersWithItemsInScene.Remove(sceneData.CharactersWithItemsInScene.Find((TravelObjectData s) => s.UniqueID == itemData.uniqueID));
					if (sceneData.AddedTravelObjectDatas.Find((TravelObjectData s) => s.UniqueID == itemData.uniqueID) != null)
					{
						sceneData.AddedTravelObjectDatas.Remove(sceneData.AddedTravelObjectDatas.Find((TravelObjectData s) => s.UniqueID == itemData.uniqueID));
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Uses the same save-or-reset path as OnLeaveScene.
	/// </summary>
	private void OnApplicationQuit()
	{
		try
		{
			SaveDataForObjectsInScene();
			persistentData.Save(path);
		}
		catch (Exception e)
		{
			Debug.LogError("ERROR: Caught exception when trying to save: " + e);
			ClearPersistentData();
		}
	}
	
	/// <summary>
	/// Returns false until LoadData has run at least once.
	/// </summary>
	public bool HasBeenInitialized()
	{
		if (persistentData == null)
		{
			return false;
		}
		return persistentData.HasBeenInitialized;
	}
}
