/*
 * Holds the sound references the game plays, grouped in the inspector by feature, together with
 * pitch, interval and volume-limit settings. Most one-shot references are private fields read
 * through properties that call GetNext on every read. Music and ambience are instead handed out as
 * the SoundRef itself. Storing, gathering, season, glade and alert sounds are chosen by lookup
 * methods keyed by a good, a resource name, a season, a danger level or an alert severity.
 * Gathering entries go through a dictionary built on first use and kept afterwards.
 */
using Rendania.Buildings;
using Rendania.Model.Meta;
using Rendania.Services.Monitors;
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

namespace Rendania.Model.Sound
{
    /// <summary>
    /// Because this is a ScriptableObject, its values live in an asset created through this menu
    /// entry.
    /// </summary>
    [CreateAssetMenu(menuName = "Rendania/SoundReferences")]
    public class SoundReferences : ScriptableObject
    {
        /// <summary>
        /// The curve, speed and DOTween Ease are public fields read directly by callers; this class
        /// only stores them.
        /// </summary>
        [Header("SETTINGS")] public AnimationCurve ambientPitchCurve = default;
        public float ambientPitchChangeSpeed = 1;
        public Ease ambientPitchChangeEase = Ease.Linear;
        
        /// <summary>
        /// These two curves are independent of ambientPitchCurve and, like it, are read directly by
        /// callers.
        /// </summary>
        public AnimationCurve villagersAmbientPitchCurve = default;
        public AnimationCurve racesAmbientPitchCurve = default;
        
        [Header("NON GAME MUSIC")]
        [SerializeField] SoundRef menuMusic = default;
        [SerializeField] SoundRef menuAmbient = default;

        [SerializeField] SoundRef worldMusic = default;
        [SerializeField] SoundRef worldAmbient = default;
        
        [SerializeField] SoundRef homeMusic = default;
        [SerializeField] SoundRef homeAmbient = default;
        
        
        /// <summary>
        /// Public timing values with defaults of 1 and 2. No method in this class reads them.
        /// </summary>
        public float musicBlendingTime = 1f;
        public float seasonChangeMusicDelay = 2f;

        [Header("CAPITAL MUSIC")]
        public SoundRef[] CapitalMusicLevels = default;
        
        [Header("LOADING")]
        [SerializeField] SoundRef loadingSound = default;
        [SerializeField] SoundRef menuStart = default;
        [SerializeField] SoundRef gameStart = default;

        [Header("TUTORIAL")]
        [SerializeField] SoundRef tutorialTextShow = default;
        [SerializeField] SoundRef tutorialTextHide = default;
        [SerializeField] SoundRef tutorialUIShow = default;
        [SerializeField] SoundRef tutorialWorldEnd = default;
        
        [Header("COMMON")]
        [SerializeField] SoundRef buttonClicks = default;
        [SerializeField] SoundRef failedClicks = default;
        [SerializeField] SoundRef buttonMouseover = default;
        [SerializeField] SoundRef objectMark = default;
        [SerializeField] SoundRef textTyping = default;

        [Header("BUILDINGS")]
        [SerializeField] SoundRef buildingPlaced = default;
        [SerializeField] SoundRef buildingUpgraded = default;
        [SerializeField] SoundRef buildingDestroyed = default;
        [SerializeField] SoundRef farmFieldPlaced = default;
        [SerializeField] SoundRef buildingConstruction = default;
        [SerializeField] SoundRef buildingRotated = default;
        [SerializeField] SoundRef buildingMoveStarted = default;
        [SerializeField] SoundRef buildingMoveFinished = default;
        [SerializeField] SoundRef hearth = default;

        [Header("RAINPUNK")]
        [SerializeField] SoundRef rainpunkUnlock = default;
        [SerializeField] SoundRef rainpunkStopButton = default;

        [Header("UI")]
        [SerializeField] SoundRef buildingPanelShow = default;
        [SerializeField] SoundRef buildingPanelHide = default;
        /// <summary>
        /// Unity stores asset values under serialized field names. This field keeps the name
        /// newcommersPopupShow while its property is NewcomersPopupShow, and renaming the field
        /// would drop its assigned value unless it is migrated.
        /// </summary>
        [SerializeField] SoundRef newcommersPopupShow = default;
        [SerializeField] SoundRef popupShow = default;
        [SerializeField] SoundRef decisionPopupShow = default;
        [SerializeField] SoundRef buildingFireButtonStart = default;
        /// <summary>
        /// The three production-finished variants get separate properties; choosing between None,
        /// Default and Extra is up to the caller.
        /// </summary>
        [SerializeField] SoundRef productionFinishedNone = default;
        [SerializeField] SoundRef productionFinishedDefault = default;
        [SerializeField] SoundRef productionFinishedExtra = default;
        [SerializeField] SoundRef recipeSlotMoved = default;
        [SerializeField] SoundRef woodcuttersHUDLeftClick = default;
        [SerializeField] SoundRef woodcuttersHUDRightClick = default;
        [SerializeField] SoundRef woodcuttersHUDMiddleClick = default;
        [SerializeField] SoundRef homePopupShow = default;
        [SerializeField] SoundRef homePopupHide = default;
        
        [Header("HOSTILITY")]
        [SerializeField] SoundRef hostilityUp = default;
        [SerializeField] SoundRef hostilityDown = default;

        [Header("RELICS")]
        [SerializeField] SoundRef relicStartWithWorkingEffects = default;
        [SerializeField] SoundRef relicStopWithWorkingEffects = default;
        
        [Header("SEAL")]
        [SerializeField] SoundRef sealPlagueStart = default;
        [SerializeField] SoundRef sealPlagueEnd = default;
        [SerializeField] SoundRef sealPanelButtonShow = default;
        [SerializeField] SoundRef sealOrderDeliver = default;
        [SerializeField] SoundRef sealedBiomeWin = default;
        [SerializeField] SoundRef sealedBiomeLost = default;

        [Header("SEASON REWARDS")]
        [SerializeField] SoundRef seasonRewardsButtonShow = default;
        [SerializeField] SoundRef seasonRewardsPopupSlot = default;

        [Header("LEAVING")]
        [SerializeField] SoundRef leavingLoop = default;
        [SerializeField] SoundRef leavingStopped = default;
        
        [Header("REPUTATION")]
        [SerializeField] SoundRef reputationGained = default;
        [SerializeField] SoundRef gracePeriodStart = default;
        [SerializeField] SoundRef gracePeriodTick = default;

        [Header("BLIGHT")]
        [SerializeField] SoundRef cystOpening = default;
        [SerializeField] SoundRef cystOpeningCompleted = default;
        [SerializeField] SoundRef flamethrowerLoop = default;
        [SerializeField] SoundRef hearthCorruptionLoop = default;
        [SerializeField] SoundRef holdCommand = default;
        [SerializeField] SoundRef fireCommand = default;

        [Header("ORDERS")]
        [SerializeField] SoundRef orderStarted = default;
        [SerializeField] SoundRef orderCompleted = default;
        [SerializeField] SoundRef orderReadyToComplete = default;
        [SerializeField] SoundRef orderFailed = default;
        
        [Header("GLADES")]
        [SerializeField] SoundRef gladesReveal = default;
        /// <summary>
        /// Glade fields have no properties and are reached only through GetSoundForGladeReveal.
        /// forbbidenGladesReveal is the serialized name and keeps that spelling to retain its asset
        /// value.
        /// </summary>
        [SerializeField] SoundRef dangerousGladesReveal = default;
        [SerializeField] SoundRef forbbidenGladesReveal = default;
        
        [Header("ALERTS")]
        [SerializeField] SoundRef alertDefault = default;
        [SerializeField] SoundRef alertWarning = default;
        [SerializeField] SoundRef alertCritical = default;

        [Header("TRADER")]
        [SerializeField] SoundRef traderArrival = default;
        [SerializeField] SoundRef traderDeparture = default;
        [SerializeField] SoundRef traderPanelOpened = default;
        [SerializeField] SoundRef traderTransactionCanceled = default;
        [SerializeField] SoundRef traderTransactionCompleted = default;
        [SerializeField] SoundRef traderAssault = default;
        [SerializeField] SoundRef tradingPostActiveLoop = default;

        [Header("TRADE ROUTES")]
        [SerializeField] SoundRef tradeRoutesLevelUp = default;

        [Header("GOALS")]
        [SerializeField] SoundRef goalCompleted = default;

        [Header("GAME RESULT")]
        [SerializeField] SoundRef gameWon = default;
        [SerializeField] SoundRef gameLost = default;
        [SerializeField] SoundRef metaRewardUnlock = default;
        [SerializeField] SoundRef goalUnlock = default;
        [SerializeField] SoundRef metaCurrencyGranted = default;
        [SerializeField] SoundRef levelGranted = default;

        [Header("WORLD MAP")]
        [SerializeField] SoundRef capitalShow = default;
        [SerializeField] SoundRef worldZoomIn = default;
        [SerializeField] SoundRef worldZoomOut = default;
        [SerializeField] SoundRef worldPointerMove = default;
        /// <summary>
        /// Plain float returned unchanged by WorldPointerMoveCooldown. It is a value type, so it
        /// needs no null handling and defaults to 0.1.
        /// </summary>
        [SerializeField] float worldPointerMoveCooldown = 0.1f;
        [SerializeField] SoundRef cycleEndStart = default;

        [Header("CAPITAL")]
        [SerializeField] SoundRef capitalUpgradeBought = default;

        [Header("IRONMAN")]
        [SerializeField] SoundRef ironmanWon = default;
        [SerializeField] SoundRef ironmanLost = default;

        [Header("SEASONS")]
        [SerializeField] SoundRef drizzleStart = default;
        [SerializeField] SoundRef clearanceStart = default;
        [SerializeField] SoundRef stormStart = default;
        [SerializeField] SoundRef upcomingStorm = default;
        [Header("AMBIENT SOUNDS SETTINGS")]
        public Vector2 villagersAmbientSoundInterval = new Vector2(2, 10);
        public Vector2 racesAmbientSoundInterval = new Vector2(2, 10);
        public float secondsLeftToPlayStormSound = 20;

        [Header("GOODS")]
        [SerializeField] SoundRef woodStoring = default;
        [SerializeField] SoundRef stoneStoring = default;
        [SerializeField] SoundRef defaultStoring = default;

        [Header("GATHERING")]
        [SerializeField] SoundRef resourceMarked = default;
        [SerializeField] SoundRef resourceUnmarked = default;
        [SerializeField] SoundRef resourceRemoved = default;
        /// <summary>
        /// Source for the lookup in GetNaturalResourceSound, keyed by each entry's good.Name.
        /// Entries added or removed after the first lookup are not seen.
        /// </summary>
        [SerializeField] GatheringSound[] gatheringSounds = default;
        /// <summary>
        /// Returned for any resource name that has no entry in gatheringSounds.
        /// </summary>
        [SerializeField] GatheringSound defaultGatheringSound = default;

        [Header("OPTIONS VALUES")]
        public float maxMasterVolume = 2f;
        public float maxEffectsVolume = 2f;
        public float maxMusicVolume = 2f;
        public float maxAmbientVolume = 2f;
        public float maxIntroVolume = 2f;

        /// <summary>
        /// Null until the first GetNaturalResourceSound call builds it, and never rebuilt
        /// afterwards.
        /// </summary>
        Dictionary<string, GatheringSound> gatheringSoundsCache;

        /// <summary>
        /// These return the stored SoundRef itself, so an unassigned field gives a null SoundRef
        /// here.
        /// </summary>
        public SoundRef MenuMusic => menuMusic;
        public SoundRef MenuAmbient => menuAmbient;
        
        public SoundRef WorldMusic => worldMusic;
        public SoundRef WorldAmbient => worldAmbient;
        
        public SoundRef HomeMusic => homeMusic;
        public SoundRef HomeAmbient => homeAmbient;

        /// <summary>
        /// Each property calls GetNext anew on every read, and ?. turns an unassigned reference
        /// into a null result.
        /// </summary>
        public SoundModel LoadingSound => loadingSound?.GetNext();
        public SoundModel MenuStart => menuStart?.GetNext();
        public SoundModel GameStart => gameStart?.GetNext();
        public SoundModel TutorialTextShow => tutorialTextShow?.GetNext();
        public SoundModel TutorialTextHide => tutorialTextHide?.GetNext();
        public SoundModel TutorialUIShow => tutorialUIShow?.GetNext();
        public SoundModel TutorialWorldEnd => tutorialWorldEnd?.GetNext();
        public SoundModel ButtonClick => buttonClicks?.GetNext();
        public SoundModel FailedClick => failedClicks?.GetNext();
        public SoundModel ButtonMouseover => buttonMouseover?.GetNext();
        public SoundModel ObjectMark => objectMark?.GetNext();
        public SoundModel TextTyping => textTyping?.GetNext();
        public SoundModel BuildingPlaced => buildingPlaced?.GetNext();
        public SoundModel BuildingUpgraded => buildingUpgraded?.GetNext();
        public SoundModel BuildingDestroyed => buildingDestroyed?.GetNext();
        public SoundModel FarmFieldPlaced => farmFieldPlaced?.GetNext();
        public SoundModel BuildingConstruction => buildingConstruction?.GetNext();
        public SoundModel BuildingRotated => buildingRotated?.GetNext();
        public SoundModel BuildingMoveStarted => buildingMoveStarted?.GetNext();
        public SoundModel BuildingMoveFinished => buildingMoveFinished?.GetNext();
        public SoundModel Hearth => hearth?.GetNext();
        public SoundModel RainpunkUnlock => rainpunkUnlock?.GetNext();
        public SoundModel RainpunkStopButton => rainpunkStopButton?.GetNext();
        public SoundModel BuildingPanelShow => buildingPanelShow?.GetNext();
        public SoundModel BuildingPanelHide => buildingPanelHide?.GetNext();
        public SoundModel NewcomersPopupShow => newcommersPopupShow?.GetNext();
        public SoundModel PopupShow => popupShow?.GetNext();
        public SoundModel DecisionPopupShow => decisionPopupShow?.GetNext();
        public SoundModel BuildingFireButtonStart => buildingFireButtonStart?.GetNext();
        public SoundModel ProductionFinishedNone => productionFinishedNone?.GetNext();
        public SoundModel ProductionFinishedDefault => productionFinishedDefault?.GetNext();
        public SoundModel ProductionFinishedExtra => productionFinishedExtra?.GetNext();
        public SoundModel RecipeSlotMoved => recipeSlotMoved?.GetNext();
        public SoundModel WoodcuttersHUDLeftClick => woodcuttersHUDLeftClick?.GetNext();
        public SoundModel WoodcuttersHUDRightClick => woodcuttersHUDRightClick?.GetNext();
        public SoundModel WoodcuttersHUDMiddleClick => woodcuttersHUDMiddleClick?.GetNext();
        public SoundModel HomePopupShow => homePopupShow?.GetNext();
        public SoundModel HomePopupHide => homePopupHide?.GetNext();
        public SoundModel HostilityUp => hostilityUp?.GetNext();
        public SoundModel HostilityDown => hostilityDown?.GetNext();
        public SoundModel RelicStartWithWorkingEffects => relicStartWithWorkingEffects?.GetNext();
        public SoundModel RelicStopWithWorkingEffects => relicStopWithWorkingEffects?.GetNext();
        public SoundModel SealPlagueStart => sealPlagueStart?.GetNext();
        public SoundModel SealPlagueEnd => sealPlagueEnd?.GetNext();
        public SoundModel SealPanelButtonShow => sealPanelButtonShow?.GetNext();
        public SoundModel SealOrderDeliver => sealOrderDeliver?.GetNext();
        public SoundModel SealedBiomeWin => sealedBiomeWin?.GetNext();
        public SoundModel SealedBiomeLost => sealedBiomeLost?.GetNext();
        public SoundModel SeasonRewardsButtonShow => seasonRewardsButtonShow?.GetNext();
        public SoundModel SeasonRewardsPopupSlot => seasonRewardsPopupSlot?.GetNext();
        public SoundModel LeavingLoop => leavingLoop?.GetNext();
        public SoundModel LeavingStopped => leavingStopped?.GetNext();
        public SoundModel ReputationGained => reputationGained?.GetNext();
        public SoundModel GracePeriodStart => gracePeriodStart?.GetNext();
        public SoundModel GracePeriodTick => gracePeriodTick?.GetNext();
        public SoundModel CystOpening => cystOpening?.GetNext();
        public SoundModel CystOpeningCompleted => cystOpeningCompleted?.GetNext();
        public SoundModel FlamethrowerLoop => flamethrowerLoop?.GetNext();
        public SoundModel HearthCorruptionLoop => hearthCorruptionLoop?.GetNext();
        public SoundModel HoldCommand => holdCommand?.GetNext();
        public SoundModel FireCommand => fireCommand?.GetNext();
        public SoundModel OrderStarted => orderStarted?.GetNext();
        public SoundModel OrderCompleted => orderCompleted?.GetNext();
        public SoundModel OrderReadyToComplete => orderReadyToComplete?.GetNext();
        public SoundModel OrderFailed => orderFailed?.GetNext();
        public SoundModel TraderArrival => traderArrival?.GetNext();
        public SoundModel TraderDeparture => traderDeparture?.GetNext();
        public SoundModel TraderPanelOpened => traderPanelOpened?.GetNext();
        public SoundModel TraderTransactionCanceled => traderTransactionCanceled?.GetNext();
        public SoundModel TraderTransactionCompleted => traderTransactionCompleted?.GetNext();
        public SoundModel TraderAssault => traderAssault?.GetNext();
        public SoundModel TradingPostActiveLoop => tradingPostActiveLoop?.GetNext();
        public SoundModel TradeRoutesLevelUp => tradeRoutesLevelUp?.GetNext();
        public SoundModel GoalCompleted => goalCompleted?.GetNext();
        public SoundModel GameWon => gameWon?.GetNext();
        public SoundModel GameLost => gameLost?.GetNext();
        public SoundModel MetaRewardUnlock => metaRewardUnlock?.GetNext();
        public SoundModel GoalUnlock => goalUnlock?.GetNext();
        public SoundModel MetaCurrencyGranted => metaCurrencyGranted?.GetNext();
        public SoundModel LevelGranted => levelGranted?.GetNext();
        public SoundModel CapitalShow => capitalShow?.GetNext();
        public SoundModel WorldZoomIn => worldZoomIn?.GetNext();
        public SoundModel WorldZoomOut => worldZoomOut?.GetNext();
        public SoundModel WorldPointerMove => worldPointerMove?.GetNext();
        public SoundModel CycleEndStart => cycleEndStart?.GetNext();
        /// <summary>
        /// The only non-sound member among these properties; it exposes the serialized pointer
        /// cooldown.
        /// </summary>
        public float WorldPointerMoveCooldown => worldPointerMoveCooldown;
        public SoundModel CapitalUpgradeBought => capitalUpgradeBought?.GetNext();
        public SoundModel IronmanWon => ironmanWon?.GetNext();
        public SoundModel IronmanLost => ironmanLost?.GetNext();
        public SoundModel UpcomingStorm => upcomingStorm?.GetNext();
        public SoundModel ResourceMarked => resourceMarked?.GetNext();
        public SoundModel ResourceUnmarked => resourceUnmarked?.GetNext();
        public SoundModel ResourceRemoved => resourceRemoved?.GetNext();

        
        /// <summary>
        /// Matches on good.name, whereas the gathering lookup keys on GoodModel.Name. "Wood" goes
        /// to woodStoring and "Wetstone" to stoneStoring. Any other name, including a differently
        /// cased one, goes to defaultStoring, and an unassigned reference returns null.
        /// </summary>
        public SoundModel GetStoringSoundFor(Good good)
        {
            switch (good.name)
            {
                case "Wood":
                    return woodStoring?.GetNext();
                case "Wetstone":
                    return stoneStoring?.GetNext();
                default:
                    return defaultStoring?.GetNext();
            }
        }

        public SoundModel GetGatheringNaturalResourceSound(string resourceName)
        {
            // Draws one entry from the matched GatheringSound's sounds through GetWeightedRandom.
            // An unknown name draws from defaultGatheringSound's sounds.
            return GetNaturalResourceSound(resourceName).sounds.GetWeightedRandom();
        }
        
        public SoundModel GetFinalNaturalResourceSound(string resourceName)
        {
            // Uses the same lookup as GetGatheringNaturalResourceSound but draws from finalSounds
            // instead of sounds.
            return GetNaturalResourceSound(resourceName).finalSounds.GetWeightedRandom();
        }

        public GatheringSound GetNaturalResourceSound(string resourceName)
        {
            // Built on the first call. ToDictionary throws ArgumentException if two entries share
            // a good name, and an entry with a null good throws when its Name is read.
            if (gatheringSoundsCache == null)
                gatheringSoundsCache = gatheringSounds.ToDictionary(r => r.good.Name, r => r);

            // A null resourceName makes ContainsKey throw ArgumentNullException; any other
            // unmatched name returns the default entry.
            if (!gatheringSoundsCache.ContainsKey(resourceName))
                return defaultGatheringSound;

            // Returns the cached entry object itself, so every caller gets the same GatheringSound
            // instance for a given name.
            return gatheringSoundsCache[resourceName];
        }
        
        /// <summary>
        /// Only Drizzle, Clearance and Storm are handled. Any other value, such as an undefined
        /// cast integer, throws NotImplementedException carrying season.ToString().
        /// </summary>
        public SoundModel GetSoundForSeasonStart(Season season)
        {
            switch (season)
            {
                case Season.Drizzle:
                    return drizzleStart?.GetNext();
                case Season.Clearance:
                    return clearanceStart?.GetNext();
                case Season.Storm:
                    return stormStart?.GetNext();
                default:
                    throw new NotImplementedException(season.ToString());
            }
        }

        /// <summary>
        /// Dangerous and Forbidden get their own sounds; every other level falls through to
        /// gladesReveal.
        /// </summary>
        public SoundModel GetSoundForGladeReveal(DangerLevel level)
        {
            switch (level)
            {
                case DangerLevel.Dangerous:
                    return dangerousGladesReveal?.GetNext();
                case DangerLevel.Forbidden:
                    return forbbidenGladesReveal?.GetNext();
                default:
                    return gladesReveal?.GetNext();
            }
        }

        /// <summary>
        /// Warning and Critical are mapped explicitly. Every other severity, including any new one,
        /// uses alertDefault with no error.
        /// </summary>
        public SoundModel GetSoundForAlert(AlertSeverity severity)
        {
            switch (severity)
            {
                case AlertSeverity.Warning:
                    return alertWarning?.GetNext();
                case AlertSeverity.Critical:
                    return alertCritical?.GetNext();
                default:
                    return alertDefault?.GetNext();
            }
        }
    }

    /// <summary>
    /// Marked Serializable so Unity stores it inline in the gatheringSounds array. good supplies
    /// the lookup key through its Name, sounds feeds GetGatheringNaturalResourceSound, and
    /// finalSounds feeds GetFinalNaturalResourceSound.
    /// </summary>
    [Serializable]
    public class GatheringSound
    {
        public GoodModel good;
        public SoundModel[] sounds;
        public SoundModel[] finalSounds;
    }
}
