/*
 * Loads localized string tables from JSON Resources, answers key lookups with a fallback table
 * behind them, and keeps the thread culture in step with the chosen language. Each change of the
 * client's language preference reloads the table asynchronously, updates currentLanguage and
 * CurrentCulture, and signals OnTextsChanged. A per-frame update, active once Loaded, copies
 * CurrentCulture into CultureInfo.CurrentCulture whenever the two differ. The rest formats
 * percentages, reports per-language display flags and resolves pronoun markers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Cysharp.Threading.Tasks;
using Rendania.Model.Configs;
using Rendania.Model.State;
using UniRx;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Rendania.Services
{
    public class TextsService : Service, ITextsService
    {
        /// <summary>
        /// Starts as the process culture and is replaced by SetCulture after each language load.
        /// </summary>
        public CultureInfo CurrentCulture { get; private set; } = CultureInfo.CurrentCulture;
        /// <summary>
        /// Emits the language code after each table swap.
        /// </summary>
        public Subject<string> OnTextsChanged { get; } = new();
        public string CurrentLocaCode => currentLanguage.code;
        public LocaConfig Config => Settings.locaConfig;

        public const string LocalePath = "Texts/";
        private const string PercSign = "%";
        /// <summary>
        /// The non-breaking space keeps the percent sign on the same line as the number.
        /// </summary>
        private const string PercNBSSign = "\u00A0%";
        private const string MinusSign = "–";
        private const string PlusSign = "+";

        /// <summary>
        /// Current-language table; null until the first LoadTextsAsync finishes.
        /// </summary>
        private Dictionary<string, string> texts;
        /// <summary>
        /// Table built from Config.fallbackLoca, consulted when the current table lacks a key.
        /// </summary>
        private Dictionary<string, string> fallbackTexts;
        private LanguageConfig currentLanguage;

        /// <summary>
        /// ClientPrefsService is declared as a dependency because OnLoading subscribes to its
        /// Language value.
        /// </summary>
        protected override IService[] GetDependencies()
        {
            return new IService[]
            {
                ClientPrefsService
            };
        }

        /// <summary>
        /// The language subscription drives current-table loads without awaiting them; this method
        /// awaits the fallback table, then waits until texts is non-null, so loading ends only once
        /// both tables exist unless the controller token cancels the wait.
        /// </summary>
        protected override async UniTask OnLoading()
        {
            PrepareUpdate();
            PrepareForLanguageChanges();
            await LoadFallbackTexts();

            await UniTask.WaitUntil(
                () => texts != null,
                cancellationToken: Controller.GetToken());
        }

        /// <summary>
        /// The culture check is skipped until Loaded and is disposed with the controller token.
        /// </summary>
        private void PrepareUpdate() =>
            RXService.EveryUpdate()
                .Where(_ => Loaded)
                .Subscribe(_ => SelfUpdate())
                .AddTo(Controller.GetToken());

        private async UniTask LoadFallbackTexts()
        {
            fallbackTexts = await GetTextsFromFile(Config.fallbackLoca);
        }

        private void PrepareForLanguageChanges()
            => ClientPrefsService.Language.Subscribe(LoadTexts);

        /// <summary>
        /// Unsupported or null codes become the first configured language; the load is not awaited,
        /// so texts keeps whichever load completes last.
        /// </summary>
        private void LoadTexts(string language)
            => LoadTextsAsync(ValidateCode(language)).Forget();

        private async UniTask LoadTextsAsync(string language)
        {
            texts = await GetTextsFromFile(language);
            currentLanguage = GetLanguage(language);
            SetCulture(language);
            OnTextsChanged.OnNext(language);
        }

        private async UniTask<Dictionary<string, string>> GetTextsFromFile(string language)
        {
            var jsonFile = await Resources.LoadAsync<TextAsset>(LocalePath + language).ToUniTask() as TextAsset;
            return await JSON.FromJsonAsync<Dictionary<string, string>>(ProcessRawTexts(jsonFile, language), Controller.GetToken());
        }

        private string ProcessRawTexts(
            TextAsset textAsset,
            string language)
        {
            // For languages with custom line breaks, every '|' in the raw file becomes a
            // zero-width space, a break opportunity with no visible glyph.
            if (!GetLanguage(language).hasCustomLineBreaks)
            {
                return textAsset.text;
            }

            return textAsset.text.Replace('|', '\u200B');
        }

        /// <summary>
        /// Null or empty keys get a fixed marker; unknown keys go to the fallback table and then to
        /// missing-text markup.
        /// </summary>
        public string GetLocaText(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return ">Missing key<";
            }

            if (!HasKey(key))
                return GetNoTranslationText(key);

            return texts[key];
        }

        public string GetDefaultLocaText(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return ">Missing key<";
            }

            if (!fallbackTexts.ContainsKey(key))
                return GetNoTranslationText(key);

            return fallbackTexts[key];
        }

        public bool HasKey(string key)
        {
            return texts.ContainsKey(key);
        }

        /// <summary>
        /// Example: a key present in neither table returns '&gt;key&lt;', or the bare key when the
        /// build hides missing-text markup.
        /// </summary>
        private string GetNoTranslationText(string key)
        {
            if (fallbackTexts.ContainsKey(key))
                return fallbackTexts[key];

            return Controller.Build.hideMissingTextsMarkup
                ? key
                : $">{key}<";
        }

        /// <summary>
        /// The fallback is the first entry of Config.languages, whether or not that language is
        /// active.
        /// </summary>
        private string ValidateCode(string language)
        {
            if (IsSupported(language))
                return language;

            return Config.languages.First().code;
        }

        /// <summary>
        /// Codes of active languages in config order, with experimental ones only in experimental
        /// builds; the index-based methods below use this order.
        /// </summary>
        public string[] GetSupportedLanguages()
        {
            return Config.languages
                .Where(IsActive)
                .Select(s => s.code)
                .ToArray();
        }

        private bool IsActive(LanguageConfig lc)
        {
            if (!lc.isActive)
            {
                return false;
            }

            if (lc.isExperimental && !Build.isExperimental)
            {
                return false;
            }

            return true;
        }

        public string GetPercentageSign()
        {
            if (currentLanguage != null && currentLanguage.hasPercentageSpace)
            {
                return PercNBSSign;
            }

            return PercSign;
        }

        public bool HasPercentageSignInFront()
        {
            return currentLanguage != null && currentLanguage.hasPercentageInFront;
        }

        public string GetDisplayNameFor(
            string code)
        {
            return GetLanguage(code).displayName;
        }

        public int GetIndexOf(
            string code)
        {
            // Returns -1 for a code that is not supported.
            return Array.IndexOf(GetSupportedLanguages(), code);
        }

        public string GetCodeFromDisplayName(
            string displayName)
        {
            // First throws InvalidOperationException when nothing matches; GetLanguage(code)
            // behaves the same for an unknown code.
            return Config.languages
                .First(l => l.displayName == displayName)
                .code;
        }

        public LanguageConfig GetLanguage(
            string code)
        {
            return Config.languages
                .First(l => l.code == code);
        }

        public LanguageConfig GetLanguage(
            int index)
        {
            // The index points into the supported list, not into Config.languages.
            return GetLanguage(GetSupportedLanguages()[index]);
        }

        public bool IsSupported(
            string code)
        {
            return code != null && Config.languages
                .Any(l => IsActive(l) && l.code == code);
        }

        /// <summary>
        /// The 0;0 format prints the absolute value, so the sign comes only from GetSignFor.
        /// Example: amount -5 with showMinus true and no leading or spaced sign gives '–5%'; with
        /// showMinus false it gives '5%'.
        /// </summary>
        public string GetPercentage(
            int amount,
            bool showPlus = false,
            bool showMinus = false)
        {
            if (!HasPercentageSignInFront())
            {
                return $"{GetSignFor(amount, showPlus, showMinus)}{amount:0;0}{GetPercentageSign()}";
            }

            return $"{GetSignFor(amount, showPlus, showMinus)}{GetPercentageSign()}{amount:0;0}";
        }

        private string GetSignFor(
            int amount,
            bool showPlus,
            bool showMinus)
        {
            if (amount < 0 & showMinus)
            {
                return MinusSign;
            }

            if (amount > 0 & showPlus)
            {
                return PlusSign;
            }

            // Zero, or a sign that was not requested, yields null, which interpolation renders as
            // nothing.
            return null;
        }

        public void SetCulture(
            string language)
        {
            CurrentCulture = new CultureInfo(GetLanguage(language).culture);
        }

        private void SelfUpdate()
        {
            // Comparing LCIDs avoids reassigning an equal culture every frame.
            if (CultureInfo.CurrentCulture.LCID == CurrentCulture.LCID)
            {
                return;
            }

            Log.Info($"[LOC] Adjusting culture from {CultureInfo.CurrentCulture.Name} to {CurrentCulture.Name}", null);
            CultureInfo.CurrentCulture = CurrentCulture;
            Log.Info($"[LOC] Culture adjusted.", null);
        }

        public bool ShouldUseCustomLineBreaks()
        {
            return currentLanguage != null && currentLanguage.hasCustomLineBreaks;
        }

        public bool ShouldUseMarkToMarkFontFeature()
        {
            return currentLanguage != null && currentLanguage.isUsingMarkToMarkFontFeature;
        }

        public bool HasLocaNoSeparators()
        {
            return currentLanguage != null && currentLanguage.hasNoSeparators;
        }

        public bool ShouldUsePeriods()
        {
            // Defaults to true before any language is loaded, unlike the other flags, which
            // default to false.
            return currentLanguage == null || currentLanguage.hasPeriods;
        }

        public bool ShouldUseRoman()
        {
            return currentLanguage != null && currentLanguage.canUseRomanNumbers;
        }

        /// <summary>
        /// Checks the installed UI culture against every configured language, active or not,
        /// matching its full name or its two- or three-letter ISO code.
        /// </summary>
        public bool IsUserCultureSupported()
        {
            CultureInfo userCulture = CultureInfo.InstalledUICulture;

            foreach (LanguageConfig language in Config.languages)
            {
                if (userCulture.Name == language.code ||
                    userCulture.TwoLetterISOLanguageName == language.code ||
                    userCulture.ThreeLetterISOLanguageName == language.code)
                {
                    return true;
                }
            }

            return false;
        }

        private const string pronounsMarker = "{P:";
        private const string pronounsRegexPattern = @"\{P:(\w+/\w+)\}";

        public string GetTextWithPronouns(
            string rawText)
        {
            // Only languages flagged with pronouns are processed, and the Contains check skips the
            // regex when no marker exists.
            if (currentLanguage == null || !currentLanguage.hasPronouns)
            {
                return rawText;
            }

            if (!rawText.Contains(pronounsMarker))
            {
                return rawText;
            }

            return Regex.Replace(
                rawText,
                pronounsRegexPattern,
                match =>
                {
                    // For '{P:he/she}' the forms are 'he' and 'she'; forms[handType] is used when
                    // ListShuffler.HasIndex accepts handType, otherwise 'he'.
                    string[] forms = match.Groups[1].Value.Split('/');
                    if (ListShuffler.HasIndex(forms, MetaStateService.Narration.handType))
                    {
                        return forms[MetaStateService.Narration.handType];
                    }

                    return forms[0];
                });
        }
    }
}
