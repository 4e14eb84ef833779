/*
 * Localization asset: the language list and a fallback code of en. Each LanguageConfig carries its
 * code, column, culture and display name, plus flags for formatting rules such as periods, roman
 * numbers, percentage placement, line breaks, separators and pronouns.
 */
using System;
using Rendania.Model.Meta;
using TMPro;
using UnityEngine;

namespace Rendania.Model.Configs
{
  [CreateAssetMenu( menuName = "Rendania/Configs/Loca" )]
  public class LocaConfig : SO
  {
    public LanguageConfig[] languages;

    [Header( "Texts" )]
    public string fallbackLoca = "en";
  }

  [Serializable]
  public class LanguageConfig
  {
    public string communityText = "(community translation)";

    [Space( 30 )]
    public bool isActive;
    public bool isExperimental;
    public bool isCommunity;

    public string code;
    public string column;
    public string culture;
    public string displayName;
    public bool hasPeriods = true;
    public bool canUseRomanNumbers = true;
    public bool hasPercentageSpace;
    public bool hasPercentageInFront;
    public bool hasCustomLineBreaks;
    public bool hasNoSeparators;
    public bool isUsingMarkToMarkFontFeature;
    public bool hasPronouns;
    /// <summary>
    /// May stay empty, because a null font is allowed here.
    /// </summary>
    [AllowedNull]
    public TMP_FontAsset forcedFont;
  }
}
