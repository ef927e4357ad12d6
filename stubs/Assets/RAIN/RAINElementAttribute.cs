// Stand-in for RAIN AI's RAINElement attribute: names a custom AI element as the rig's editor lists it.
using System;

namespace RAIN.Core
{
    /// <summary>
    /// Gives a custom AI element the name it is listed under.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class RAINElementAttribute : Attribute
    {
        public RAINElementAttribute(string elementName)
        {
            ElementName = elementName;
        }

        public string ElementName { get; private set; }
    }
}
