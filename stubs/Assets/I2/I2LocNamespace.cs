// Stand-in for the I2.Loc namespace of a third-party asset: the game's scripts only import it.
namespace I2.Loc
{
}
