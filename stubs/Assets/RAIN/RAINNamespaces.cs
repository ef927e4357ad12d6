// Stand-in for the RAIN AI namespaces the game's scripts only import (actions, debugging, behaviour trees).
namespace RAIN.Action
{
}

namespace RAIN.Debug
{
}

namespace RAIN.BehaviorTrees
{
}
