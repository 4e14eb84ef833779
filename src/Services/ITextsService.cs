/*
 * Declares localisation: current language code and culture, a change Subject, supported languages,
 * localized and default texts by key, language configs, percentage formatting, several language
 * flags and pronoun handling in raw text.
 */
using System.Globalization;
using Rendania.Model.Configs;
using UniRx;

namespace Rendania.Services {
	public interface ITextsService : IService {
		string CurrentLocaCode { get; }
		CultureInfo CurrentCulture { get; }
		Subject<string> OnTextsChanged { get; }

		bool IsSupported( string   language );
		string[] GetSupportedLanguages();
		string GetLocaText( string key );
		string GetDefaultLocaText( string key );
		string GetDisplayNameFor( string language );
		/// <summary>
		/// GetLanguage is overloaded on a language string and on an int index.
		/// </summary>
		LanguageConfig GetLanguage( string language );
		int GetIndexOf( string      language );
		LanguageConfig GetLanguage( int index );
		string GetCodeFromDisplayName( string displayName );
		string GetPercentage( int amount, bool showPlus = false, bool showMinus = false );
		bool HasKey( string key );
		bool ShouldUseRoman();
		bool ShouldUsePeriods();
		bool ShouldUseCustomLineBreaks();
		bool ShouldUseMarkToMarkFontFeature();
		bool HasLocaNoSeparators();
		bool IsUserCultureSupported();
		string GetTextWithPronouns( string rawText );
	}
}
