/*
 * Copies every Unity log message into Player.log in the default profile folder, but only for
 * experimental builds without a separate app and outside the editor. Loading first moves the
 * existing log to Player-prev.log, replacing any older copy, and only then subscribes, so new
 * messages start a fresh file.
 */
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Rendania.Services
{
	public class ExperimentalLogsService : Service, IExperimentalLogsService
	{
		const string LogFile = "Player.log";
		const string PrevLogFile = "Player-prev.log";

		string path;


		#region Service

		protected override Cysharp.Threading.Tasks.UniTask OnLoading()
		{
			if (!Build.isExperimental || Build.HasSeparateExperimentalApp() || Application.isEditor)
				return base.OnLoading();

			CreatePrev();
			PreparePath();
			Subsribe();

			return base.OnLoading();
		}

		#endregion


		#region Utils

		void CreatePrev()
		{
			if (File.Exists(GetPrevLogPath()))
				File.Delete(GetPrevLogPath());

			if (File.Exists(GetLogPath()))
				File.Move(GetLogPath(), GetPrevLogPath());
		}

		void PreparePath() => path = GetLogPath();

		void Subsribe() => Application.logMessageReceived += Log;

		/// <summary>
		/// Writes only the message text, one line per message, without stack trace or type. Write
		/// failures are swallowed, so the callback never throws back into Unity's logging.
		/// </summary>
		public void Log(string logString, string stackTrace, LogType type)
		{
			try
			{
				File.AppendAllText(path, logString + Environment.NewLine);
			}
			catch
			{
			}
		}

		string GetLogPath() => Path.Combine(ProfilesService.GetDefaultFolderPath(), LogFile);

		string GetPrevLogPath() => Path.Combine(ProfilesService.GetDefaultFolderPath(), PrevLogFile);

		#endregion
	}
}
