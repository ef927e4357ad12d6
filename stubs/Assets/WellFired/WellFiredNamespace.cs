// Stand-in for the WellFired namespace of a third-party asset: the game's scripts only import it.
namespace WellFired
{
}
