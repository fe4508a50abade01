/*
 * Attribute carrying one settable string alias, usable once per field and not inherited.
 */
using System;

namespace GalraLio.MyGym.Logic.Serialization
{
	[AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
	public class EnumAliasAttribute : Attribute
	{
		public EnumAliasAttribute(string alias)
		{
			Alias = alias;
		}

		public string Alias { get; set; }
	}
}
