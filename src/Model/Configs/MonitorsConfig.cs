/*
 * Holds the settings for the in-game alert monitors in one asset made through the Unity Create
 * Asset menu. Per-item monitors live in four arrays of the serializable entry classes defined
 * below, one entry per watched good, good category, building or profession. Fixed alerts are flat
 * field groups, each usually made of an icon, an alert text, a severity and a description, and
 * some add a delay, a threshold or tutorial flags. The type has no methods and checks nothing
 * itself, so nothing here makes sure that paired values, such as an alert threshold and its
 * resolve threshold, are set consistently.
 */
using UnityEngine;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Buildings;
using UnityEngine.Serialization;
using Rendania.Services.Monitors;

namespace Rendania.Model.Configs
{
    /// <summary>
    /// The menu path sets where the asset appears in the Create menu. Renaming any serialized field
    /// below drops its stored value from existing assets unless the field gets a
    /// FormerlySerializedAs attribute from the imported UnityEngine.Serialization namespace.
    /// </summary>
    [CreateAssetMenu(menuName = "Rendania/Configs/Monitors")]
    public class MonitorsConfig : SO
    {
        /// <summary>
        /// Header only labels a group of fields in the Unity inspector; it has no effect on
        /// behaviour or on serialized data.
        /// </summary>
        [Header("Goods")]
        public GoodMonitorConfig[] goodsToMonitor;
        /// <summary>
        /// Category entries select goods by a ModelTag rather than by a single GoodModel, and they
        /// have no win-count or tutorial fields.
        /// </summary>
        public GoodCategoryMonitorConfig[] goodsCategoriesToMonitor;

        [Header("Buildings Amount")]
        public BuildingAmountMonitorConfig[] buildingsToMonitorForAmount;

        [Header("Workers Amount")]
        public ProfessionAmountMonitorConfig[] professionToMonitorForAmount;

        [Header("Deposit")]
        [AllowedNull]
        public Sprite noNearbyDepositIcon;
        /// <summary>
        /// Field initializers such as this 2f only seed newly created assets. Assets already saved
        /// keep their stored values, so editing a default here leaves existing configs unchanged.
        /// </summary>
        public float noNearbyDepositDelay = 2f;
        public LocaText noNearbyDepostAlert;
        public AlertSeverity noNearbyDepostSeverity = AlertSeverity.Warning;
        public LocaText noNearbyDepostDescription;

        [Header("Ore")]
        [AllowedNull]
        public Sprite noOreIcon;
        public float noOreDelay = 2f;
        public LocaText noOreAlert;
        public AlertSeverity noOreSeverity = AlertSeverity.Warning;
        /// <summary>
        /// A second alert text next to noOreAlert, stored separately so each can be worded on its
        /// own.
        /// </summary>
        public LocaText noOreCanUpgradeAlert;
        public LocaText noOreDescription;

        [Header("Deposit")]
        [AllowedNull]
        public Sprite noNearbyNaturalResourcesIcon;
        public float noNearbyNaturalResourcesDelay = 2f;
        public LocaText noNearbyNaturalResourcesAlert;
        public AlertSeverity noNearbyNaturalResourcesSeverity = AlertSeverity.Warning;
        public LocaText noNearbyNaturalResourcesDescription;

        /// <summary>
        /// Unlike the deposit, ore and natural-resource groups above it, the farm group has no
        /// delay field.
        /// </summary>
        [Header("Farm")]
        [AllowedNull]
        public Sprite noNearbyFieldsIcon;
        public LocaText noNearbyFieldsAlert;
        public AlertSeverity noNearbyFieldsSeverity = AlertSeverity.Warning;
        public LocaText noNearbyFieldsDescription;

        [Header("Blight")]
        [AllowedNull]
        public Sprite blightIcon;
        /// <summary>
        /// At 400 by default, this is the only threshold in the blight group, and nothing here
        /// limits its range.
        /// </summary>
        public float corruptionPerMinToAlert = 400;
        public LocaText blightAlert;
        public AlertSeverity blightSeverity = AlertSeverity.Warning;
        public LocaText blightDescription;

        [Header("Relics - Unresolved")]
        [AllowedNull]
        public Sprite unresolvedRelicsIcon;
        public LocaText unresolvedRelicsAlert;
        public AlertSeverity unresolvedRelicsSeverity = AlertSeverity.Warning;
        public LocaText unresolvedRelicsDescription;
        /// <summary>
        /// Without initializers, this delay, the win count and the two force flags start at 0 and
        /// false on a new asset. The same four-field set recurs in many groups below and in the
        /// building and profession entry classes.
        /// </summary>
        public float unresolvedRelicsShowDelay;
        public int unresolvedRelicsUntilWinGames;
        public bool unresolvedRelicsForceForFirstTut;
        public bool unresolvedRelicsForceForSecondTut;

        [Header("Relics - Unstarted")]
        [AllowedNull]
        public Sprite unstartedRelicsIcon;
        public float unstartedRelicsNoGoodsDeliveredDelay = 30;
        public LocaText unstartedRelicsAlert;
        public AlertSeverity unstartedRelicsSeverity = AlertSeverity.Warning;
        public LocaText unstartedRelicsDescription;
        public float unstartedRelicsShowDelay;

        [Header("Relics - Unseen")]
        [AllowedNull]
        public Sprite unseenRelicsIcon;
        public LocaText unseenRelicsAlert;
        public AlertSeverity unseenRelicsSeverity = AlertSeverity.Warning;
        /// <summary>
        /// Defaults to false, since a bool field without an initializer is serialized as false.
        /// </summary>
        public bool unseenRelicsAlertDangerousOnly;
        public LocaText unseenRelicsDescription;
        public float unseenRelicsShowDelay;

        [Header("Hearth - Low Fire")]
        [AllowedNull]
        public Sprite lowFireIcon;
        public LocaText lowFireAlert;
        public AlertSeverity lowFireSeverity = AlertSeverity.Warning;
        public LocaText lowFireDescription;

        [Header("Hearth - NoFirekeeper")]
        [AllowedNull]
        public Sprite noFirekeeperIcon;
        public LocaText noFirekeeperAlert;
        public AlertSeverity noFirekeeperSeverity = AlertSeverity.Warning;
        public LocaText noFirekeeperDescription;
        public float noFirekeeperShowDelay;

        /// <summary>
        /// The trader group has no icon or description, and its severity defaults to Info instead
        /// of Warning.
        /// </summary>
        [Header("Trader")]
        public LocaText traderAlert;
        public AlertSeverity traderSeverity = AlertSeverity.Info;
        /// <summary>
        /// There is no separate severity field for this text; only traderSeverity exists in the
        /// group.
        /// </summary>
        public LocaText extraTraderAlert;

        [Header("Food")]
        [AllowedNull]
        public Sprite lowFoodIcon;
        /// <summary>
        /// The low-food thresholds are ints, while the resolve thresholds further down are floats.
        /// </summary>
        public int lowFoodMinToAlert;
        public int lowFoodMinToResolve;
        [Header("Starvation")]
        [AllowedNull]
        public Sprite starvationIcon;
        public LocaText starvationAlert;
        public AlertSeverity starvationSeverity = AlertSeverity.Warning;
        public LocaText starvationDescription;
        /// <summary>
        /// Although these four fields are named for low food, they come after the Starvation
        /// header, so the inspector lists them in that group. Moving them changes only the layout,
        /// not the stored data.
        /// </summary>
        public BuildingCategoryModel lowFoodCategoryToOpen;
        public LocaText lowFoodAlert;
        public AlertSeverity lowFoodSeverity = AlertSeverity.Warning;
        public LocaText lowFoodDescription;

        [Header("No Builders")]
        [AllowedNull]
        public Sprite noBuildersIcon;
        public LocaText noBuildersAlert;
        public AlertSeverity noBuildersSeverity = AlertSeverity.Warning;
        public LocaText noBuildersDescription;
        public float noBuildersShowDelay;
        public int noBuildersActiveUntilWinGames;
        public bool noBuildersForceForFirstTut;
        public bool noBuildersForceForSecondTut;

        [Header("No Trees Marked")]
        [AllowedNull]
        public Sprite noTreesMarkedIcon;
        public LocaText noTreesMarkedAlert;
        public AlertSeverity noTreesMarkedSeverity = AlertSeverity.Warning;
        public LocaText noTreesMarkedDescription;
        public float noTreesMarkedShowDelay;
        public int noTreesMarkedActiveUntilWinGames;
        public bool noTreesMarkedForceForFirstTut;
        public bool noTreesMarkedForceForSecondTut;

        [Header("Too Many Trees Marked")]
        [AllowedNull]
        public Sprite tooManyTreesMarkedIcon;
        public LocaText tooManyTreesMarkedAlert;
        public AlertSeverity tooManyTreesMarkedSeverity = AlertSeverity.Warning;
        public LocaText tooManyTreesMarkedDescription;
        /// <summary>
        /// This group uses a pair of counts to show and hide the alert instead of a show delay.
        /// </summary>
        public int tooManyTreesMarkedMinToShow;
        public int tooManyTreesMarkedMinToHide;
        public int tooManyTreesMarkedActiveUntilWinGames;
        public bool tooManyTreesMarkedForceForFirstTut;
        public bool tooManyTreesMarkedForceForSecondTut;

        [Header("Dangerous Glade Too Soon")]
        [AllowedNull]
        public Sprite dangerousGladeTooSoonIcon;
        public LocaText dangerousGladeTooSoonAlert;
        /// <summary>
        /// This group and the completed-timed-orders group are the only two whose severity defaults
        /// to Critical.
        /// </summary>
        public AlertSeverity dangerousGladeTooSoonSeverity = AlertSeverity.Critical;
        public LocaText dangerousGladeTooSoonDescription;
        /// <summary>
        /// Defaults to 5, the only non-zero order-count default in the class.
        /// </summary>
        public int dangerousGladeTooSoonMinOrdersToHide = 5;
        public int dangerousGladeTooSoonActiveUntilWinGames;
        public bool dangerousGladeTooSoonForceForSecondTut;
        /// <summary>
        /// This is the only force flag with a true default; every other ForceForFirstTut and
        /// ForceForSecondTut field starts false.
        /// </summary>
        public bool dangerousGladeTooSoonForceForFirstTut = true;

        [Header("No Completed Orders")]
        [AllowedNull]
        public Sprite noCompletedOrdersIcon;
        public LocaText noCompletedOrdersAlert;
        public AlertSeverity noCompletedOrdersSeverity = AlertSeverity.Warning;
        public LocaText noCompletedOrdersDescription;
        public float noCompletedOrdersShowDelay;
        public int noCompletedOrdersActiveUntilWinGames;
        public bool noCompletedOrdersForceForFirstTut;
        public bool noCompletedOrdersForceForSecondTut;

        [Header("New Orders")]
        [AllowedNull]
        public Sprite newOrdersIcon;
        public LocaText newOrdersAlert;
        public AlertSeverity newOrdersSeverity = AlertSeverity.Warning;
        public LocaText newOrdersDescription;
        public float newOrdersShowDelay;
        public int newOrdersActiveUntilWinGames;
        public bool newOrdersForceForFirstTut;
        public bool newOrdersForceForSecondTut;

        [Header("Completed Orders")]
        [AllowedNull]
        public Sprite completedOrdersIcon;
        public LocaText completedOrdersAlert;
        public AlertSeverity completedOrdersSeverity = AlertSeverity.Warning;
        public LocaText completedOrdersDescription;
        public float completedOrdersShowDelay;
        public int completedOrdersActiveUntilWinGames;
        public bool completedOrdersForceForFirstTut;
        public bool completedOrdersForceForSecondTut;

        [Header("Completed Timed Orders")]
        [AllowedNull]
        public Sprite completedTimedOrdersIcon;
        public LocaText completedTimedOrdersAlert;
        public AlertSeverity completedTimedOrdersSeverity = AlertSeverity.Critical;
        public LocaText completedTimedOrdersDescription;
        /// <summary>
        /// Defaults to 5, while every other show delay in this file starts at 0.
        /// </summary>
        public float completedTimedOrdersShowDelay = 5;

        [Header("Season Rewards")]
        [AllowedNull]
        public Sprite seasonRewardsIcon;
        public LocaText seasonRewardsAlert;
        public AlertSeverity seasonRewardsSeverity = AlertSeverity.Warning;
        public LocaText seasonRewardsDescription;
        public float seasonRewardsShowDelay;
        public int seasonRewardsActiveUntilWinGames;
        public bool seasonRewardsForceForFirstTut;
        public bool seasonRewardsForceForSecondTut;

        [Header("Newcomers")]
        [AllowedNull]
        public Sprite newcomersIcon;
        public LocaText newcomersAlert;
        public AlertSeverity newcomersSeverity = AlertSeverity.Warning;
        public LocaText newcomersDescription;
        public float newcomersShowDelay;
        public int newcomersActiveUntilWinGames;
        public bool newcomersForceForFirstTut;
        public bool newcomersForceForSecondTut;

        [Header("Reputation Rewards")]
        [AllowedNull]
        public Sprite reputationRewardIcon;
        public LocaText reputationRewardsAlert;
        public AlertSeverity reputationRewardSeverity = AlertSeverity.Warning;
        public LocaText reputationRewardsDescription;
        public float reputationRewardsShowDelay;
        public int reputationRewardsActiveUntilWinGames;
        public bool reputationRewardsForceForFirstTut;
        public bool reputationRewardsForceForSecondTut;

        /// <summary>
        /// This group has a win-count limit but no tutorial force flags.
        /// </summary>
        [Header("DeadlyHostility")]
        [AllowedNull]
        public Sprite deadlyHostilityIcon;
        public LocaText deadlyHostilityAlert;
        public AlertSeverity deadlyHostilitySeverity = AlertSeverity.Warning;
        public LocaText deadlyHostilityDescription;
        public float deadlyHostilityShowDelay;
        public int deadlyHostilityActiveUntilWinGames;


        /// <summary>
        /// The resolve thresholds are floats and the group has no icon field, unlike the food
        /// group.
        /// </summary>
        [Header("Resolve")]
        public float lowResolveMinToAlert;
        public float lowResolveMinToResolve;
        public LocaText lowResolveAlert;
        public AlertSeverity lowResolveSeverity = AlertSeverity.Warning;
        public LocaText lowResolveDescription;

        [Header("Trade Routes")]
        [AllowedNull]
        public Sprite tradeRouteCompletedIcon;
        public LocaText tradeRouteCompletedAlert;
        /// <summary>
        /// Info is also the default for payments; most other groups default to Warning.
        /// </summary>
        public AlertSeverity tradeRouteCompletedSeverity = AlertSeverity.Info;

        [Header("Payments")]
        [AllowedNull]
        public Sprite paymentsIcon;
        public LocaText paymentsAlert;
        public AlertSeverity paymentsSeverity = AlertSeverity.Info;
        public LocaText paymentsDescription;

        [Header("Seal Plague")]
        [AllowedNull]
        public Sprite sealPlagueIcon;
        public LocaText sealPlagueAlert;
        public AlertSeverity sealPlagueSeverity = AlertSeverity.Warning;
        public LocaText sealPlagueDescription;

        /// <summary>
        /// All three news switches default to on.
        /// </summary>
        [Header("News")]
        public bool fireDownActive = true;
        public bool villagerLossActive = true;
        public bool timeSpentActive = true;

        [Header("News Config")]
        public float dismissNewsInTutorialAfter = 30f;

        [Header("News Icons")]
        public Sprite fireDownIcon;
        public Sprite villagerLossIcon;
        public Sprite villagerSavedIcon;

        [Header("News Texts")]
        public LocaText timeSpentAlert;
    }


    /// <summary>
    /// Serializable lets Unity store each entry inline inside the goodsToMonitor array rather than
    /// as a separate asset.
    /// </summary>
    [System.Serializable]
    public class GoodMonitorConfig
    {
        public GoodModel good;
        [AllowedNull]
        public Sprite icon;
        public int minToAlert;
        public int minToResolve;
        public int activeUntilWinGames;
        public bool forceForFirstTut;
        public bool forceForSecondTut;
        /// <summary>
        /// Two optional targets, a building category and a good category, are both marked
        /// AllowedNull.
        /// </summary>
        [AllowedNull]
        public BuildingCategoryModel categoryToOpen;
        [AllowedNull]
        public GoodCategoryModel goodCategoryToOpen;
        public LocaText alert;
        public AlertSeverity severity = AlertSeverity.Warning;
        public LocaText description;
    }


    [System.Serializable]
    public class GoodCategoryMonitorConfig
    {
        public ModelTag tag;
        [AllowedNull]
        public Sprite icon;
        public int minToAlert;
        public int minToResolve;
        /// <summary>
        /// Here the target is a single BuildingModel rather than a building category as in the
        /// other entry types.
        /// </summary>
        public BuildingModel toOpen;
        public LocaText alert;
        public AlertSeverity severity = AlertSeverity.Warning;
        public LocaText description;
    }


    /// <summary>
    /// Same layout as the good entry, plus a showDelay, with a building category target that is not
    /// marked AllowedNull.
    /// </summary>
    [System.Serializable]
    public class BuildingAmountMonitorConfig
    {
        public BuildingModel building;
        [AllowedNull]
        public Sprite icon;
        public int minToAlert;
        public int minToResolve;
        public int activeUntilWinGames;
        public bool forceForFirstTut;
        public bool forceForSecondTut;
        public float showDelay;
        public BuildingCategoryModel categoryToOpen;
        public LocaText alert;
        public AlertSeverity severity = AlertSeverity.Warning;
        public LocaText description;
    }


    [System.Serializable]
    public class ProfessionAmountMonitorConfig
    {
        /// <summary>
        /// Defaults to 2, the only field in the entry classes with a non-zero int initializer.
        /// </summary>
        public int minBuildings = 2;
        public ProfessionModel profession;
        public BuildingModel associatedBuilding;
        [AllowedNull]
        public Sprite icon;
        public int minToAlert;
        public int minToResolve;
        public int activeUntilWinGames;
        public bool forceForFirstTut;
        public bool forceForSecondTut;
        public float showDelay;
        public LocaText alert;
        public AlertSeverity severity = AlertSeverity.Warning;
        public LocaText description;
    }
}
