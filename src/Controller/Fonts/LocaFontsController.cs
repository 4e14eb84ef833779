/*
 * Whenever the language preference changes, moves that language's forced font, if it has one, to
 * the front of each master font's TextMeshPro fallback table.
 */
using System.Linq;
using Rendania.Services;
using TMPro;
using UniRx;
using UnityEngine;

namespace Rendania.Controller.Fonts {
	public class LocaFontsController : MB {

		private void Start()
		{
			CallWhenControllerReady(SetUp);
		}

		private void SetUp()
		{
			PrepareForChanges();
		}

		private void PrepareForChanges()
		{
			ClientPrefsService.Language
							  .Subscribe(AdjustFontsToLanguage)
							  .AddTo(this);
		}

		private void AdjustFontsToLanguage(string language)
		{
			var model = TextsService.GetLanguage(language);
			
			if (model.forcedFont != null)
				PrioritizeFallback(model.forcedFont);
		}

		private void PrioritizeFallback(TMP_FontAsset font)
		{
			foreach (var masterFont in masterFonts) {
				// IndexOf gives -1 when the font is absent and 0 when it is already first, and
				// both skip the swap. Otherwise the font trades places with the first entry: [A,
				// B, F] becomes [F, B, A].
				var fallbackIndex = masterFont.fallbackFontAssetTable.IndexOf(font);
				if (fallbackIndex > 0) {
					var first = masterFont.fallbackFontAssetTable.First();
					masterFont.fallbackFontAssetTable[0] = font;
					masterFont.fallbackFontAssetTable[fallbackIndex] = first;
				}
			}
		}
		
	#pragma warning disable 0649
		[SerializeField] private TMP_FontAsset[] masterFonts;
	#pragma warning restore 0649
	}
}
