/*
 * Reads the process arguments once at construction and logs them. GetArg and HasKey match the
 * first argument that contains the key anywhere; for example, key profile with argument
 * -profile=abc yields abc, while a matching argument that lacks the -profile= prefix is returned
 * whole.
 */
using System;
using UnityEngine;

namespace Rendania.Services
{
	public class CommandLineArgsReader
	{
		readonly string[] args;

		public CommandLineArgsReader()
		{
			args = Environment.GetCommandLineArgs();

			LogArguments();
		}


		#region Utils

		void LogArguments()
		{
			try
			{
				Debug.Log("[ARG] Command Line Args: " + string.Join(", ", args));
			}
			catch (Exception e)
			{
				Log.Exception(e);
			}
		}

		public string GetArg(string key)
		{
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i].Contains(key))
				{
					string result = Parse(args[i], key);
					Debug.Log("[ARG] Return arg [" + key + "]:[" + result + "]");
					return result;
				}
			}

			return null;
		}

		string Parse(string value, string key) => value.Replace("-" + key + "=", "");

		public bool HasKey(string key)
		{
			for (int i = 0; i < args.Length; i++)
				if (args[i].Contains(key))
					return true;

			return false;
		}

		#endregion
	}
}
