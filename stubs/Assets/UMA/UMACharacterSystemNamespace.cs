// Stand-in for the UMA.CharacterSystem namespace of a third-party asset: the game's scripts only import it.
namespace UMA.CharacterSystem
{
}
