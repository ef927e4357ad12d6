/*
 * Builds bare GameObjects on EngineTest to check three components on their own.
 * StreamingEventHandler sends split-scene messages as a Streamer loads and unloads a registered
 * split. CreatureSharedMovementModule writes the spawn pose into an AI's working memory.
 * AIMoveToClick casts a click onto the ground to set the AI's destination and place a marker. Each
 * test sets the public fields directly and runs frames so Unity calls the components.
 */
using Beldavik.Tests;
using RAIN.Core;
using UnityEngine;
using Xunit;

public class StreamingAndAIElementTests : EngineTest
{
    /// <summary>Counts the split-scene messages that StreamingEventHandler sends to its object.</summary>
    class SplitMessages : MonoBehaviour
    {
        /// <summary>
        /// Plain fields stay readable from the test after the object is destroyed, and the first
        /// test reads willBeUnloaded at that point.
        /// </summary>
        public int loaded, willBeUnloaded;
        void OnSplitSceneLoaded() { loaded++; }
        void OnSplitSceneWillBeUnloaded() { willBeUnloaded++; }
    }

    [Fact]
    public void SplitSceneObjectsHearWhenTheirSceneIsLoadedAndBeforeItIsUnloaded()
    {
        SplitMessages messages = null;
        // The factory runs when the streamer loads "World_0_0". It builds a root holding a
        // SceneSplitManager and a child chest that carries both the counter and the handler.
        Host.RegisterScene("World_0_0", () =>
        {
            var root = new GameObject("World_0_0");
            root.AddComponent<SceneSplitManager>().sceneName = "World_0_0";
            var chest = new GameObject("chest");
            chest.transform.SetParent(root.transform);
            messages = chest.AddComponent<SplitMessages>();
            chest.AddComponent<StreamingEventHandler>();
        });
        var player = new GameObject("player").transform;
        // At (50, 0, 50) the player is inside split (0, 0), so within five frames the streamer
        // loads it and the chest hears exactly one load.
        player.position = new Vector3(50, 0, 50);
        var streamer = new GameObject("streamer").AddComponent<Streamer>();
        streamer.sceneSplits.Add(new SceneSplit { sceneName = "World_0_0", posX = 0, posZ = 0 });
        streamer.player = player;
        streamer.streamerActive = true;

        Frames(5);
        Assert.NotNull(messages);
        Assert.Equal(1, messages.loaded);
        Assert.Equal(0, messages.willBeUnloaded);

        // At x 350 the player is far from the split, so within one frame the chest hears the
        // unload warning and is destroyed. Unity's overloaded == then reports the destroyed
        // component as null.
        player.position = new Vector3(350, 0, 50);
        Frames(1);
        Assert.Equal(1, messages.willBeUnloaded);
        Assert.True(messages == null);
    }

    [Fact]
    public void CreatureMovementModuleRecordsTheSpawnPose()
    {
        var body = new GameObject("wolf");
        // The module records the pose on the first frame. The rotation is stored as Euler angles,
        // and its y is compared to three decimals.
        body.transform.position = new Vector3(1, 0, 2);
        body.transform.rotation = Quaternion.Euler(0, 90, 0);
        AIRig rig = body.AddComponent<AIRig>();
        rig.AI.AddCustomElement<CreatureSharedMovementModule>();

        Frames(1);
        Assert.Equal(new Vector3(1, 0, 2), rig.AI.WorkingMemory.GetItem<Vector3>("startPosition"));
        Assert.Equal(90f, rig.AI.WorkingMemory.GetItem<Vector3>("startRotation").y, 3);
        Assert.True(rig.AI.WorkingMemory.GetItem<bool>("isAtStartPosition"));
    }

    [Fact]
    public void ClickingTheGroundSendsTheAIThereAndAMissHidesTheMarker()
    {
        // Layer 8 matches groundMask 1 << 8. The 20 × 1 × 20 box is centred at the origin, so its
        // top face is at y 0.5 and spans −10 to 10 on x and z.
        var ground = new GameObject("ground") { layer = 8 };
        ground.AddComponent<BoxCollider>().size = new Vector3(20, 1, 20);
        var camera = new GameObject("camera").AddComponent<Camera>();
        // The camera looks straight down from (3, 10, 0), and the click's ray hits the box top at
        // (3, 0.5, 0).
        camera.transform.position = new Vector3(3, 10, 0);
        camera.transform.rotation = Quaternion.Euler(90, 0, 0);
        AIRig rig = new GameObject("ai").AddComponent<AIRig>();
        var marker = new GameObject("marker").transform;
        var mover = new GameObject("input").AddComponent<AIMoveToClick>();
        mover.mainCamera = camera;
        mover.aiRig = rig;
        mover.clickMarker = marker;
        mover.groundMask = 1 << 8;

        Frames(1);
        // The marker is hidden until a click hits the ground.
        Assert.False(marker.gameObject.activeSelf);
        Input.SetPressed("mouse0", true);
        Frames(1);
        var point = new Vector3(3, 0.5f, 0);
        Assert.True(Vector3.Distance(point, rig.AI.WorkingMemory.GetItem<Vector3>("destination")) < 1e-3f);
        Assert.True(marker.gameObject.activeSelf);
        Assert.True(Vector3.Distance(point, marker.position) < 1e-3f);

        // At x 30 the camera is beyond the box's half-width of 10, so the ray misses: the marker
        // is hidden and the last destination is kept.
        camera.transform.position = new Vector3(30, 10, 0);
        Frames(1);
        Assert.False(marker.gameObject.activeSelf);
        Assert.True(Vector3.Distance(point, rig.AI.WorkingMemory.GetItem<Vector3>("destination")) < 1e-3f);
    }
}
