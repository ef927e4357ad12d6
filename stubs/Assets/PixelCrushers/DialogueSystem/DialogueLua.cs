// Stand-in for the Dialogue System's DialogueLua: the Variable and Actor tables of its Lua environment.
using MoonSharp.Interpreter;

namespace PixelCrushers.DialogueSystem
{
    /// <summary>
    /// Reads and writes dialogue variables (Variable[name]), actor fields (Actor[name][field]) and
    /// quest fields (Quest[name][field]).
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
            return GetField("Actor", actor, field);
        }

        public static Lua.Result GetQuestField(string quest, string field)
        {
            return GetField("Quest", quest, field);
        }

        internal static void SetField(string table, string record, string field, object value)
        {
            Table records = Table(table);
            if (records.Get(record).Type != DataType.Table)
                records[record] = new Table(Lua.Environment);
            records.Get(record).Table[field] = value;
        }

        private static Lua.Result GetField(string table, string record, string field)
        {
            DynValue fields = Table(table).Get(record);
            return new Lua.Result(fields.Type == DataType.Table ? fields.Table.Get(field) : DynValue.Nil);
        }

        internal static Table Table(string name)
        {
            return Lua.Environment.Globals.Get(name).Table;
        }
    }
}
