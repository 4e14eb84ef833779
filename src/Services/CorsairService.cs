/*
 * Drives a Corsair game SDK client. When the plugin config flag is on, loading gets the client,
 * performs the protocol handshake, requests control and sets the game, and the service counts as
 * ready only after all of these succeed. SetState, SetEvent and ClearState forward single keys or
 * arrays to the client while it is ready.
 */
using System;
using Corsair.GameSDK;
using Sirenix.Utilities;
using UnityEngine;

namespace Rendania.Services
{
	public class CorsairService : Service, ICorsairService
	{
		bool ready;
		CgSdkClient client;

		protected override Cysharp.Threading.Tasks.UniTask OnLoading()
		{
			Init();
			return base.OnLoading();
		}

		#region Utils

		void Init()
		{
			if (!ShouldBeActive())
				return;

			InitPlugin();
		}

		void InitPlugin()
		{
			try
			{
				if (ready)
					return;

				CreateClient();
				PerformHandshake();
				SetGame();

				// Set last, so a throw in any earlier step leaves the service not ready; the check
				// above turns a repeat call after success into a no-op.
				ready = true;

				Log.Info($"[COR] Init sucess");
			}
			catch (Exception e)
			{
				Log.Warning($"[COR] Init failed: {e}");
			}
		}

		bool ShouldBeActive() => Settings.pluginsConfig.corsairActive;

		void CreateClient()
		{
			client = CgSdkClient.GetInstance();
		}

		void PerformHandshake()
		{
			client.PerformProtocolHandshake();
		}

		void SetGame()
		{
			client.RequestControl();
			client.SetGame("AgainstTheStorm");
		}

		#endregion

		public void SetState(string[] keys)
		{
			foreach (string k in keys)
				SetState(k);
		}

		public void SetState(string key)
		{
			if (!ready)
				return;

			// Keys for which IsNone is true are dropped before they reach the client.
			if (key.IsNone())
				return;

			try
			{
				client.SetState(key);
			}
			catch (Exception e)
			{
				// Any client exception clears ready, so every later SetState, SetEvent or
				// ClearState call is skipped.
				Log.Error(e);
				ready = false;
			}
		}

		public void SetEvent(string key)
		{
			if (!ready)
				return;

			if (key.IsNone())
				return;

			try
			{
				client.SetEvent(key);
			}
			catch (Exception e)
			{
				Log.Error(e);
				ready = false;
			}
		}

		public void ClearState(string[] keys)
		{
			foreach (string k in keys)
				ClearState(k);
		}

		public void ClearState(string key)
		{
			if (!ready)
				return;

			if (key.IsNone())
				return;

			try
			{
				client.ClearState(key);
			}
			catch (Exception e)
			{
				Log.Error(e);
				ready = false;
			}
		}
	}
}
