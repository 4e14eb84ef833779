/*
 * Moves save files into the default profile folder when that folder does not exist yet. The
 * folder's existence marks the migration as done, so once it exists Fix returns at once.
 */
using System.IO;

namespace Rendania.Services
{
	public class DefaultProfileFolderFixer : Serviceable
	{
		const string savesExtension = ".save";


		#region Interface

		public void Fix()
		{
			if (Directory.Exists(ProfilesService.GetDefaultFolderPath()))
				return;

			Log.Info("[SAVE] Performing saves migration TO default folder.");

			CreateDefaultDirectory();
			MoveSaveFiles();
			
			Log.Info("[SAVE] Saves migration TO default folder completed.");
		}

		#endregion


		#region Utils

		void CreateDefaultDirectory() => Directory.CreateDirectory(ProfilesService.GetDefaultFolderPath());

		void MoveSaveFiles()
		{
			// Only top-level files ending in .save in the persistent data path are moved, and each
			// keeps its file name inside the new folder.
			foreach (string file in Directory.GetFiles(ProfilesService.GetPersistentDataPath(), $"*{savesExtension}"))
				MoveFile(new FileInfo(file));
		}
		
		void MoveFile(FileInfo file)
		{
			Log.Info($"[SAVE] Moving {file.FullName} to {GetDestinationFor(file)}");
			file.MoveTo(GetDestinationFor(file));
		}

		string GetDestinationFor(FileInfo file) => Path.Combine(ProfilesService.GetDefaultFolderPath(), file.Name);

		#endregion
	}
}
