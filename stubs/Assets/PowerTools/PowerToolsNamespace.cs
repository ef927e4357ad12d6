// Stand-in for the PowerTools namespace of a third-party asset: the game's scripts only import it.
namespace PowerTools
{
}
