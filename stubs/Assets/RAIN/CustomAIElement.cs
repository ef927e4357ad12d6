// Stand-in for RAIN AI's CustomAIElement: the base of the game's AI modules, run by an AIRig.
namespace RAIN.Core
{
    /// <summary>
    /// A piece of an AI that its rig runs: AIInit once before the first tick, Pre at the start of
    /// every tick (after the senses) and Post late in every frame.
    /// </summary>
    public abstract class CustomAIElement
    {
        /// <summary>
        /// The AI this element belongs to; set when it is added.
        /// </summary>
        public AI AI { get; internal set; }

        public virtual void AIInit()
        {
        }

        public virtual void Pre()
        {
        }

        public virtual void Post()
        {
        }
    }
}
