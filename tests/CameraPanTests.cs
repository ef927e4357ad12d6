using UnityEngine;
using Xunit;

/// <summary>
/// A camera pan in the World scene, played on start and ended by its clip's event.
/// </summary>
public class CameraPanTests : WorldTest
{
    [Fact]
    public void APanTakesOverFromThePlayerAndGivesBackWhenFinished()
    {
        var pan = new GameObject("pan", typeof(Animator));
        pan.SetActive(false);
        var cameraPan = pan.AddComponent<CameraPan>();
        Scenes.Set(cameraPan, "m_cameraPrfab", new GameObject("pan_camera", typeof(Camera)).AsPrefab());
        Scenes.Set(cameraPan, "m_panTrigger", "Pan");
        Scenes.Set(cameraPan, "m_playOnStart", true);
        pan.SetActive(true);
        Frames(1);

        GameObject panCamera = pan.transform.Find("pan_camera(Clone)").gameObject;
        Assert.True(panCamera.activeSelf);
        Assert.True(pan.GetComponent<Animator>().IsTriggerSet("Pan"));
        Assert.False(Player.CanInteract);
        Assert.False(Player.UI.activeSelf || Player.Camera.activeSelf);

        // The clip's last frame sends the event.
        pan.SendMessage("OnCameraPanFinished");
        Assert.False(panCamera.activeSelf);
        Assert.True(Player.CanInteract);
        Assert.True(Player.UI.activeSelf && Player.Camera.activeSelf);
    }
}
