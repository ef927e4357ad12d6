/*
 * Base for groups of console commands exposed to MoonSharp Lua. Register exposes a module's
 * concrete type to the interpreter once. It then strips the Name getter and general object
 * members, so scripts see only the module's own methods.
 */
using System;
using System.Collections.Generic;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Interop;
using MoonSharp.Interpreter.Interop.BasicDescriptors;


namespace Beldavik.Console
{
	public abstract class LuaCommandModule
	{
		[MoonSharpHidden]
		public abstract string Name { get; }

		/// <summary>
		/// Shared by every module type, so calling Register again for a registered type does
		/// nothing.
		/// </summary>
		private static HashSet<Type> m_registeredTypes = new HashSet<Type>();

		protected LuaCommandModule()
		{
		}

		[MoonSharpHidden]
		public void Register()
		{
			Type thisType = GetType();
			if (!m_registeredTypes.Contains(thisType))
			{
				var descriptor = (StandardUserDataDescriptor)UserData.RegisterType(thisType, InteropAccessMode.Default);

                descriptor.RemoveMember("get_Name");
                descriptor.RemoveMember("Equals");
                descriptor.RemoveMember("ToString");
                descriptor.RemoveMember("GetType");
                descriptor.RemoveMember("GetHashCode");
				m_registeredTypes.Add(thisType);
			}
		}
	}
}
