/*
 * Loads sprites from URLs and keeps them in an in-memory cache. The first request for a URL marks
 * it in progress and downloads it; requests that arrive during that download wait for it; once the
 * sprite is cached, every request gets the same sprite. GetImage logs failures and returns null.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Rendania.Model;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Networking;

namespace Rendania.Services
{
	public class ImageService : Service, IImageService
	{
		/// <summary>
		/// Entries are only ever added, so each sprite stays here for the life of the service.
		/// </summary>
		readonly Dictionary<string, Sprite> cache = new();
		readonly HashSet<string> inProgress = new();


		#region Interface

		/// <summary>
		/// Also returns null when a request waited on a download that failed: the URL is then
		/// absent from the cache, and the cache lookup throws inside GetSprite.
		/// </summary>
		public async UniTask<Sprite> GetImage(string url)
		{
			if (DebugModes.Assertions)
				Assert.IsFalse(string.IsNullOrWhiteSpace(url));

			try
			{
				return await GetSprite(url);
			}
			catch (System.Exception e)
			{
				Debug.LogError("Failed to load image from " + url);
				Debug.LogException(e);
				return null;
			}
		}

		#endregion


		#region Utils

		async UniTask<Sprite> GetSprite(string url)
		{
			if (IsCachedInRuntime(url))
				return GetFromRuntimeCache(url);

			if (IsInProgress(url))
				return await GetFromCacheWhenReady(url);

			return await GetFromWeb(url);
		}

		async UniTask<Sprite> GetFromWeb(string url)
		{
			MarkAsInProgress(url);

			try
			{
				string urlCopy = url;
				Sprite sprite = await GetTextureFromWeb(url);
				AddToRuntimeCache(urlCopy, sprite);
			}
			finally
			{
				// Runs even if the download throws, so a later request for the URL starts a new
				// download.
				MarkAsFinished(url);
			}

			// The sprite is read back from the cache after the finally block, so the caller gets
			// exactly the stored entry.
			return GetFromRuntimeCache(url);
		}

		async UniTask<Sprite> GetTextureFromWeb(string url)
		{
			using UnityWebRequest request = UnityWebRequestTexture.GetTexture(url);

			await request.SendWebRequest();
			return CreateSprite(DownloadHandlerTexture.GetContent(request));
		}

		async UniTask<Sprite> GetFromCacheWhenReady(string url)
		{
			// Polls once per Update until the sprite is cached or the download ends. Cancellation
			// comes only from the controller token.
			await UniTask.WaitUntil(() => IsCachedInRuntime(url) || !IsInProgress(url), PlayerLoopTiming.Update, Controller.GetToken());
			return GetFromRuntimeCache(url);
		}

		/// <summary>
		/// Uses the whole texture, a centred pivot and 100 pixels per unit.
		/// </summary>
		Sprite CreateSprite(Texture2D texture) =>
			Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100f);

		bool IsCachedInRuntime(string url) => cache.ContainsKey(url);

		void AddToRuntimeCache(string url, Sprite sprite) => cache[url] = sprite;

		Sprite GetFromRuntimeCache(string url) => cache[url];

		bool IsInProgress(string url) => inProgress.Contains(url);

		void MarkAsInProgress(string url) => inProgress.Add(url);

		void MarkAsFinished(string url) => inProgress.Remove(url);

		#endregion
	}
}
