// Stand-in for the ZebraFramework namespace of a third-party asset: the game's scripts only import it.
namespace ZebraFramework
{
}
