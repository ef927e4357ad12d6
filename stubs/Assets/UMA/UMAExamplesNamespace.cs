// Stand-in for the UMA.Examples namespace of a third-party asset: the game's scripts only import it.
namespace UMA.Examples
{
}
