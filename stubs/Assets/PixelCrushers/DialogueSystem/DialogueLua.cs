// Stand-in for the Dialogue System's DialogueLua: the Variable and Actor tables of its Lua environment.
using MoonSharp.Interpreter;

namespace PixelCrushers.DialogueSystem
{
    /// <summary>
    /// Reads and writes dialogue variables (Variable[name]) and actor fields (Actor[name][field]).
    /// Names are used as the table keys as they are.
    /// </summary>
    public static class DialogueLua
    {
        public static Lua.Result GetVariable(string variable)
        {
            return new Lua.Result(Table("Variable").Get(variable));
        }

        public static void SetVariable(string variable, object value)
        {
            Table("Variable")[variable] = value;
        }

        public static Lua.Result GetActorField(string actor, string field)
        {
            DynValue fields = Table("Actor").Get(actor);
            return new Lua.Result(fields.Type == DataType.Table ? fields.Table.Get(field) : DynValue.Nil);
        }

        internal static void SetActorField(string actor, string field, object value)
        {
            Table actors = Table("Actor");
            if (actors.Get(actor).Type != DataType.Table)
                actors[actor] = new Table(Lua.Environment);
            actors.Get(actor).Table[field] = value;
        }

        private static Table Table(string name)
        {
            return Lua.Environment.Globals.Get(name).Table;
        }
    }
}
