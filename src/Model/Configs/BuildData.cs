/*
 * Build-wide asset, loaded by name from Resources, that holds the platform, build type and many
 * debug overrides, and turns them into display strings and output paths. GetVersion adds the
 * marker from GetBuildTypeMarker to the stored version string. GetFullBuildPath joins the base
 * path with the target, type and final folder names. GetAppName chooses between two app names.
 */
using System;
using System.IO;
using UnityEngine;

namespace Rendania.Model.Configs
{
  [CreateAssetMenu(menuName = "Rendania/Configs/Build")]
  public class BuildData : SO
  {
    /// <summary>
    /// Matches the Resources location that Load reads by the name Build.
    /// </summary>
    const string path = "Assets/Resources/Build.asset";

    [Header( "Platform" )]
    public BuildType type;
    public BuildPlatform platform;
    public bool isPlatformEnabled;
    public bool isExperimental;
    public bool isDemo;

    [Header( "Debug Options" )]
    public bool forceIronman;

    public bool simulateHandheld;
    public bool hideMissingTextsMarkup;
    public bool forceStacktrace;
    public bool skipIntro;
    public bool skipTutorial;
    public Tutorial.Model.TutorialPhase debugTutorialPhase;

    [Header( "Debug Data" )]
    public int debugSeed;
    public int debugWorldSeed;
    public long debugDailyTime;
    public WorldSealModel debugSeal;
    public Controller.Generator.MapData debugMap;
    public WorldMap.BiomeModel debugBiom;
    public DifficultyModel debugDifficulty;
    public TextAsset debugInitialGlade;
    public Orders.OrderModel[] debugOrders;
    public EffectModel[] debugSeasonalEffects;
    public ConditionalSeasonalEffectModel[] debugConditionalSeasonalEffects;
    public MetaCurrencyRef[] debugMetaCurrency;

    [Header( "Recording" )]
    public bool recordingAnims;

    //key build params
    [HideInInspector, SerializeField]
    string version = "Early Access v0.13.0";
    /// <summary>
    /// Depends on enum order: every BuildType at or below Dev counts as an internal debug build.
    /// </summary>
    public bool InternalDebug => type <= BuildType.Dev;

    [Header( "Build" )]
    public bool autoRun = true;
    public string buildPath = "";
    public bool assertionsEnabled = true;
    public bool deepLogs = true;
    public bool unlockAll = true;
    public string debugLanguage = "en";
    public Orders.OrderDifficulty debugOrdersDifficulty = Orders.OrderDifficulty.Easy;

    public ModifierModel[] debugModifiers = new ModifierModel[0];
    public ChallangeModifierModel[] debugDailyModifiers = new ChallangeModifierModel[0];

    /// <summary>
    /// Experimental takes priority over internal debug, which takes priority over demo; the demo
    /// marker starts with a space.
    /// </summary>
    public string GetBuildTypeMarker()
    {
      if ( isExperimental )
        return "E";
      if ( InternalDebug )
        return "D";
      if ( isDemo )
        return " Demo";

      return "R";
    }

    public string GetVersion() => version + GetBuildTypeMarker();

    /// <summary>
    /// Demo is checked first here, unlike in the marker, so a build that is both demo and
    /// experimental gets the marker E but goes in the Demo folder.
    /// </summary>
    public string GetBuildTypePathPart()
    {
      if ( isDemo )
        return "Demo";
      if ( isExperimental )
        return "Experimental";
      if ( InternalDebug )
        return "Dev";

      return "Release";
    }

    /// <summary>
    /// Throws NotImplementedException for any platform value not listed, so a new enum member needs
    /// a case here.
    /// </summary>
    public string GetBuildTargetPathPart() => platform switch
    {
      BuildPlatform.Clean => "Clean",
      BuildPlatform.Steam => "Steam",
      BuildPlatform.GOG => "GOG",
      BuildPlatform.Epic => "Epic",
      BuildPlatform.Microsoft => "Microsoft",
      _ => throw new NotImplementedException( platform.ToString() ),
    };

    /// <summary>
    /// Returns the experimental name only when HasSeparateExperimentalApp is true.
    /// </summary>
    public string GetAppName()
    {
      if ( HasSeparateExperimentalApp() )
        return GetExperimentalAppName();

      return GetDefaultAppName();
    }

    public string GetDefaultAppName() => "Against the Storm";
    public string GetExperimentalAppName() => "Against the Storm - Experimental";

    /// <summary>
    /// True only for experimental builds on one platform value.
    /// </summary>
    public bool HasSeparateExperimentalApp() => isExperimental && platform == BuildPlatform.Epic;
    public bool HasDefaultProfileFolder() => platform == BuildPlatform.Microsoft;

    /// <summary>
    /// For example, buildPath Builds on a Clean release build gives Builds/Clean/Release; an empty
    /// final part adds nothing, because Path.Combine skips empty strings.
    /// </summary>
    public string GetFullBuildPath()
    {
      return Path.Combine( buildPath, GetBuildTargetPathPart(), GetBuildTypePathPart(), GetBuildFinalFolderName() );
    }

    /// <summary>
    /// Adds a Build subfolder only for the platform that HasDefaultProfileFolder also tests.
    /// </summary>
    string GetBuildFinalFolderName()
    {
      if ( platform == BuildPlatform.Microsoft )
        return "Build";

      return "";
    }

    /// <summary>
    /// Reads the asset named Build from Resources; Unity returns null if no such asset exists.
    /// </summary>
    public static BuildData Load()
    {
      return Resources.Load<BuildData>( "Build" );
    }
  }
}
