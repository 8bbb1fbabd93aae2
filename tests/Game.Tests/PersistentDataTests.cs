/*
 * Checks that PersistentData writes an XML save and reads it back. A full round trip must keep
 * scenes, draggable objects, added objects and sidewalk objects with their flags. A broken or
 * missing file must make Load return false. Each test works on its own temporary file.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

public class PersistentDataTests {
    static string TempFile() {
        // A random name under the temp folder keeps tests from sharing a file. The file is not
        // created here, so the missing-file test can use a fresh path as it is.
        return Path.Combine(Path.GetTempPath(), "PersistentDataTests_" + Path.GetRandomFileName() + ".xml");
    }

    [Fact]
    public void SavedDataLoadsBackWithScenesSidewalkObjectsAndCombinedFrom() {
        PersistentData data = new PersistentData();
        data.HasBeenInitialized = true;
        SceneData park = new SceneData { SceneName = "Park", SceneHasBeenInitialized = true, CameraPosition = 2.5f };
        // CombinedFrom has four entries, an even count. TravelTests shows that an odd count makes
        // a save fail to load, so this list stays loadable.
        park.DraggableObjectsInScene.Add(new TravelObjectData {
            Name = "Sandwich", UniqueID = "Park_Sandwich_1", xPos = 1.5f, yPos = -4f, Parent = "FloorSurfaceBottom",
            IsCooked = true, CombinedFrom = new List<string> { "Park_Bread_1", "Park", "Park_Cheese_2", "Park" }
        });
        park.AddedTravelObjectDatas.Add(new TravelObjectData { UniqueID = "Store_Hat_3", OriginalScene = "Store" });
        data.SceneDatas.Add(park);
        data.ObjectsOnSidewalk.Add(new TravelObjectData { UniqueID = "Sidewalk_Boy", IsSleeping = true, NumberOfDrinkServings = 2 });
        string path = TempFile();

        data.Save(path);
        PersistentData loaded = new PersistentData();
        // Loading into a fresh instance shows that the values come from the file and not from the
        // first object.
        bool couldLoad = loaded.Load(path);

        Assert.True(couldLoad);
        Assert.True(loaded.HasBeenInitialized);
        SceneData scene = Assert.Single(loaded.SceneDatas);
        Assert.Equal("Park", scene.SceneName);
        Assert.Equal(2.5f, scene.CameraPosition);
        TravelObjectData sandwich = Assert.Single(scene.DraggableObjectsInScene);
        Assert.Equal(new List<string> { "Park_Bread_1", "Park", "Park_Cheese_2", "Park" }, sandwich.CombinedFrom);
        Assert.True(sandwich.IsCooked);
        Assert.Equal("FloorSurfaceBottom", sandwich.Parent);
        Assert.Equal("Store", Assert.Single(scene.AddedTravelObjectDatas).OriginalScene);
        TravelObjectData boy = Assert.Single(loaded.ObjectsOnSidewalk);
        Assert.True(boy.IsSleeping);
        Assert.Equal(2, boy.NumberOfDrinkServings);
        File.Delete(path);
    }

    [Fact]
    public void FileThatIsNotSaveXmlFailsToLoadAndKeepsTheData() {
        string path = TempFile();
        File.WriteAllText(path, "<NotASave><Broken>");
        PersistentData data = new PersistentData();
        data.HasBeenInitialized = true;
        data.SceneDatas.Add(new SceneData { SceneName = "Park" });

        // The XML here is broken. The asserts after it show that a failed load leaves what the
        // instance already held untouched instead of clearing it.
        Assert.False(data.Load(path));

        Assert.True(data.HasBeenInitialized);
        Assert.Equal("Park", Assert.Single(data.SceneDatas).SceneName);
        File.Delete(path);
    }

    [Fact]
    public void MissingFileMakesLoadReturnFalse() {
        PersistentData data = new PersistentData();

        // No file is ever written at this path, so Load must report false without throwing.
        Assert.False(data.Load(TempFile()));
    }
}
