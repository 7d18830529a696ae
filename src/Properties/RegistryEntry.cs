/*
 * Holds one registration record, a string Key and Name paired with a Type; SportBase keeps a list
 * of these and creates detector instances from the Target type.
 */
using System;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security.Cryptography;
namespace PostureRules
{
	internal class RegistryEntry
	{
		public string Key
		{
			get
			{
				return this.key;
			}
			set
			{
				this.key = value;
			}
		}

		public string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
			}
		}

		public Type Target
		{
			get
			{
				return this.target;
			}
			set
			{
				this.target = value;
			}
		}

		private string key;

		private string name;

		private Type target;
	}
}
