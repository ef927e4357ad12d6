// Stand-in for the PixelCrushers.LoveHate namespace of a third-party asset: the game's scripts only import it.
namespace PixelCrushers.LoveHate
{
}
