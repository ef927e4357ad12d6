// Stand-in for one branch of a RAIN AI behaviour tree: a constraint on working memory guarding one action.
using System;

namespace RAIN.BehaviorTrees
{
    /// <summary>
    /// What a rule does when its condition holds: set an animator parameter (Parameter, to Value),
    /// or turn the body toward the working-memory position named by Parameter and move it there at
    /// Value metres a second (0 only turns it).
    /// </summary>
    public enum BTAction
    {
        SetTrigger,
        SetBool,
        SetFloat,
        MoveTo
    }

    /// <summary>
    /// A condition on working memory and the action run on every tick it holds. The condition is
    /// clauses joined by "&amp;&amp;": "name" (true or non-zero), "!name", or "name op value" with
    /// op one of == != &lt; &lt;= &gt; &gt;= and value a number, true or false. An empty condition
    /// always holds.
    /// </summary>
    [Serializable]
    public class BTRule
    {
        public string Condition = "";
        public BTAction Action;
        public string Parameter;
        public float Value;
    }
}
