// Stand-in for the Dialogue System's Field: one named value of a database record.
using System;
using System.Globalization;

namespace PixelCrushers.DialogueSystem
{
    /// <summary>
    /// A named value kept as text. "true" and "false" read as booleans and numbers as numbers.
    /// </summary>
    [Serializable]
    public class Field
    {
        public string title;
        public string value;

        internal object ToLuaValue()
        {
            bool flag;
            double number;
            if (bool.TryParse(value, out flag))
                return flag;
            if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                return number;
            return value;
        }
    }
}
