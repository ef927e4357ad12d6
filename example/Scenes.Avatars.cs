// The World scene's avatar setup: the UMA generator the player's and NPCs' avatars are built by.
using Beldavik.Customization;
using UMA;

public static partial class Scenes
{
    /// <summary>The avatar generator context with its UMA generator.</summary>
    static void BuildAvatarContext()
    {
        var context = Inactive("AvatarGeneratorContext");
        Set(context.AddComponent<AvatarGeneratorContext>(), "m_umaGenerator", context.AddComponent<UMAGeneratorBase>());
        context.SetActive(true);
    }
}
