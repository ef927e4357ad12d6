/// <summary>
/// How FootstepsController matches the ground under the character to a footsteps entry.
/// </summary>
public enum FootstepsFilterType
{
    // Order guessed: Tag first, as the entries list the tag filter first.
    Tag,
    Layer
}
