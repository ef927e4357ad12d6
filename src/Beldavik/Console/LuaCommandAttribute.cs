/*
 * Attaches a help text to a console command method.
 */
using System;

namespace Beldavik.Console
{
	public class LuaCommandAttribute : Attribute
	{
		public readonly string Help;

		public LuaCommandAttribute(string help)
		{
			Help = help;
		}
	}
}
