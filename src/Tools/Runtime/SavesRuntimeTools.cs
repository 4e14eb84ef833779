/*
 * Console helpers that clear the current profile without awaiting the returned task, delete all
 * PlayerPrefs, and read the game support code.
 */
using Cysharp.Threading.Tasks;
using Rendania.Services;
using QFSW.QC;
using UnityEngine;

namespace Rendania.Tools.Runtime
{
	public class SavesRuntimeTools : Serviceable
	{
		public static void ClearAll() { ProfilesService.ClearProfile(ProfilesService.Current).Forget(); }

		public static void ClearPrefs() { PlayerPrefs.DeleteAll(); }

		public static string GetGameSupportCode() => MetaStateService.SavesSupport.gameSupportCode;
	}
}
