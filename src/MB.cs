/*
 * Base behaviour for game components that exposes static shortcuts into the running app. Each
 * accessor is an expression-bodied property, so it reads MainController.Instance or
 * MetaController.Instance again on every use rather than keeping a reference; app services hang
 * off the controller's AppServices and meta services off MetaServices. On top of that it wraps
 * localized text lookup with a fallback to the key when formatting fails, and fills lists of goods
 * and effect slots from data in the order given.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Rendania.Agents.States.Dwellers;
using Rendania.Buildings;
using Rendania.Characters.Villagers.States;
using Rendania.Controller;
using Rendania.Controller.Effects;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Model.Effects;
using Rendania.Model.Sound;
using Rendania.Services;
using Rendania.Services.UI;
using Rendania.Sound;
using Rendania.View;
using Rendania.View.HUD;
using UnityEngine;

namespace Rendania
{
    /// <summary>
    /// This is the the base class for all non-singleton monobehaviours.
    /// No magic, just helpers and accessors.
    /// </summary>
    public class MB : BaseMB, IMB
    {
        /// <summary>
        /// Every controller and service shortcut below resolves through this property at the moment
        /// it is read, so none of them holds a result from an earlier call.
        /// </summary>
        protected static IController Controller => MainController.Instance;
        protected static IServices Services => Controller.AppServices;
        protected static Settings Settings => Controller.Settings;
        protected static Prefabs Prefabs => Controller.Prefabs;
        protected static BuildData Build => Controller.Build;
        protected static ISoundsManager SoundsManager => Controller.SoundsManager;
        protected static SoundReferences Sounds => Controller.Sounds;

        /// <summary>
        /// Goes through InputService, so it also resolves the current services on each read.
        /// </summary>
        protected static InputConfig.DefaultActions InputConfig => InputService.Config.Default;

        /// <summary>
        /// Fully qualified because inside this class the name MetaController refers to this
        /// property.
        /// </summary>
        protected static IMetaController MetaController => Rendania.Controller.MetaController.Instance;
        protected static IMetaServices MetaServices => MetaController.MetaServices;

        protected static Services.IRXService RXService => Services.RXService;
        protected static Services.ITimeService TimeService => Services.TimeService;
        protected static Services.IPopupsService PopupsService => Services.PopupsService;
        protected static Services.IPrefabsService PrefabsService => Services.PrefabsService;
        protected static Services.IPrefsService PrefsService => Services.PrefsService;
        protected static Services.IClientPrefsService ClientPrefsService => Services.ClientPrefsService;
        protected static Services.IBuildingsShortcutsService BuildingsShortcutsService => Services.BuildingsShortcutsService;
        protected static Services.IRichTextService RichTextService => Services.RichTextService;
        protected static Services.IBackableService BackableService => Services.BackableService;
        protected static Services.ITextsService TextsService => Services.TextsService;
        protected static Services.IInputService InputService => Services.InputService;
        protected static Services.IBlackboardService BlackboardService => Services.BlackboardService;
        protected static Services.IImageService ImageService => Services.ImageService;
        protected static Services.ITooltipsService TooltipsService => Services.TooltipsService;
        protected static Services.IProfilesService ProfilesService => Services.ProfilesService;
        protected static Services.ISavesIOService SavesIOService => Services.SavesIOService;
        protected static Services.IPlatformService PlatformService => Services.PlatformService;
        protected static Services.ICorsairService CorsairService => Services.CorsairService;
        protected static Services.Twitch.ITwitchService TwitchService => Services.TwitchService;
        protected static Services.Twitch.ITwitchPrefsService TwitchPrefsService => Services.TwitchPrefsService;
        protected static Services.Twitch.ITwitchChatService TwitchChatService => Services.TwitchChatService;
        protected static Services.Twitch.ITwitchPollService TwitchPollService => Services.TwitchPollService;
        protected static Services.IUIService UIService => Services.UIService;
        protected static Services.IDeviceService DeviceService => Services.DeviceService;

        /// <summary>
        /// Meta services come from the meta controller, not from AppServices.
        /// </summary>
        protected static Services.IMetaStateService MetaStateService => MetaServices.MetaStateService;
        protected static Services.IMetaPerksService MetaPerksService => MetaServices.MetaPerksService;
        protected static Services.IAnalyticsService AnalyticsService => MetaServices.AnalyticsService;
        protected static Services.IGameSaveService GameSaveService => MetaServices.GameSaveService;
        protected static Services.IMetaConditionsService MetaConditionsService => MetaServices.MetaConditionsService;
        protected static Services.IMetaEconomyService MetaEconomyService => MetaServices.MetaEconomyService;
        protected static Services.ITutorialService TutorialService => MetaServices.TutorialService;
        protected static Services.IWorldStateService WorldStateService => MetaServices.WorldStateService;
        protected static Services.IGoalsService GoalsService => MetaServices.GoalsService;
        protected static Services.IIdentityService IdentityService => MetaServices.IdentityService;
        protected static Services.IDailyService DailyService => MetaServices.DailyService;
        protected static Services.ISavesSupportService SavesSupportService => MetaServices.SavesSupportService;
        protected static Services.IStaticRecipesService StaticRecipesService => MetaServices.StaticRecipesService;
        protected static Services.IAchivsService AchivsService => MetaServices.AchivsService;
        protected static Services.ICustomGamesService CustomGamesService => MetaServices.CustomGamesService;
        protected static Services.IIronmanService IronmanService => MetaServices.IronmanService;

        /// <summary>
        /// The as cast yields null when the transform is not a RectTransform, so GetRectSize then
        /// throws NullReferenceException unless a subclass overrides one of them.
        /// </summary>
        public virtual RectTransform RectTransform => transform as RectTransform;

        /// <summary>
        /// Reads the build flag from the controller on each use.
        /// </summary>
        protected static bool IsDebugMode => Controller.Build.InternalDebug;
        protected static bool IsHandheld => PlatformService.IsHandheldDevice();
        protected static bool IsGamepad => InputService.IsGamepad.Value;
        protected static bool IsIronman => IronmanService.IsIronmanMode;

        /// <summary>
        /// Reads the current value of the blackboard's DecisionPopup entry each time it is called.
        /// </summary>
        protected DecisionPopup GetDecisionPopup() => BlackboardService.DecisionPopup.Value;

        /// <summary>
        /// Only hands the callback over; when it runs is up to the services object.
        /// </summary>
        public void CallWhenControllerReady(Action callback) => Services.AddInitCallback(callback);
        public void CallWhenMetaControllerReady(Action callback) => MetaServices.AddInitCallback(callback);

        /// <summary>
        /// Looks up the localized template and formats it with args. When the template and
        /// arguments do not match, string.Format throws FormatException; this logs a warning and
        /// returns the raw key, not the template. E.g. a template using {1} with one argument gives
        /// back the key.
        /// </summary>
        public string GetText(string key, params object[] args)
        {
            try
            {
                return string.Format(GetText(key), args);
            }
            catch (FormatException)
            {
                Log.Warning(string.Format("Can't format {0} and it's {1} args", key, args.Length));
                return key;
            }
        }

        /// <summary>
        /// Calls with one to three arguments bind to these fixed overloads rather than the params
        /// one, since C# prefers a normal form over an expanded params form; each falls back to the
        /// key the same way.
        /// </summary>
        public string GetText(string key, object arg0, object arg1, object arg2)
        {
            try
            {
                return string.Format(GetText(key), arg0, arg1, arg2);
            }
            catch (FormatException)
            {
                Log.Warning($"Can't format {key} and it's 3 args");
                return key;
            }
        }

        public string GetText(string key, object arg0, object arg1)
        {
            try
            {
                return string.Format(GetText(key), arg0, arg1);
            }
            catch (FormatException)
            {
                Log.Warning($"Can't format {key} and it's 2 args");
                return key;
            }
        }

        public string GetText(string key, object arg0)
        {
            try
            {
                return string.Format(GetText(key), arg0);
            }
            catch (FormatException)
            {
                Log.Warning($"Can't format {key} and it's 1 args");
                return key;
            }
        }

        /// <summary>
        /// Every GetText overload gets its template here; no formatting happens at this level.
        /// </summary>
        public string GetText(string key)
        {
            return TextsGatekeeper.GetText(key);
        }

        /// <summary>
        /// Same fallback as GetText, but the template comes from GetTextByFlag with useDefault
        /// passed through.
        /// </summary>
        public string GetTextByFlag(string key, bool useDefault, object arg0, object arg1, object arg2)
        {
            try
            {
                return string.Format(GetTextByFlag(key, useDefault), arg0, arg1, arg2);
            }
            catch (FormatException)
            {
                Log.Warning($"Can't format {key} and it's 3 args");
                return key;
            }
        }

        public string GetTextByFlag(string key, bool useDefault, object arg0, object arg1)
        {
            try
            {
                return string.Format(GetTextByFlag(key, useDefault), arg0, arg1);
            }
            catch (FormatException)
            {
                Log.Warning($"Can't format {key} and it's 2 args");
                return key;
            }
        }

        public string GetTextByFlag(string key, bool useDefault, object arg0)
        {
            try
            {
                return string.Format(GetTextByFlag(key, useDefault), arg0);
            }
            catch (FormatException)
            {
                Log.Warning($"Can't format {key} and it's 1 args");
                return key;
            }
        }

        /// <summary>
        /// All GetTextByFlag overloads end here.
        /// </summary>
        public string GetTextByFlag(string key, bool useDefault)
        {
            return TextsGatekeeper.GetTextByFlag(key, useDefault);
        }

        /// <summary>
        /// Returns a period only when the text service says periods are used, so callers can append
        /// it unconditionally.
        /// </summary>
        public string GetPeriodChar()
        {
            if (!TextsService.ShouldUsePeriods())
            {
                return string.Empty;
            }

            return ".";
        }

        /// <summary>
        /// Fills slots in toShow order, taking the slot for each index from GetOrCreate; i ends as
        /// the number of items set up and is handed to HideRest for the slots past them.
        /// </summary>
        protected void SetUpGoods(List<GoodSlot> slots, IEnumerable<Good> toShow)
        {
            var i = 0;

            foreach (var good in toShow) GetOrCreate(slots, i++).SetUp(good);

            HideRest(slots, i);
        }

        /// <summary>
        /// Models carry no amount here, so each is shown as a Good with amount 1.
        /// </summary>
        protected void SetUpGoods(List<GoodSlot> slots, IEnumerable<GoodModel> toShow)
        {
            var i = 0;

            foreach (var goodModel in toShow) GetOrCreate(slots, i++).SetUp(new Good(goodModel.Name, 1));

            HideRest(slots, i);
        }

        /// <summary>
        /// Each GoodRef is turned into a Good through its own ToGood before setup.
        /// </summary>
        protected void SetUpGoods(List<GoodSlot> slots, IEnumerable<GoodRef> toShow)
        {
            var i = 0;

            foreach (var goodModel in toShow) GetOrCreate(slots, i++).SetUp(goodModel.ToGood());

            HideRest(slots, i);
        }

        /// <summary>
        /// With setAsLast, each slot is moved to the end of its siblings as it is set up, so
        /// sibling order follows toShow even if slots were reordered earlier.
        /// </summary>
        protected void SetUpEffects(List<EffectSlot> slots, IEnumerable<EffectModel> toShow, bool setAsLast = false)
        {
            var i = 0;

            foreach (var effectModel in toShow)
            {
                var slot = GetOrCreate(slots, i++);

                slot.SetUp(effectModel);

                if (setAsLast)
                {
                    slot.transform.SetAsLastSibling();
                }
            }

            HideRest(slots, i);
        }

        /// <summary>
        /// Same as the overload above, but each slot also gets the context type and id through its
        /// SetUp.
        /// </summary>
        protected void SetUpEffects(
            List<EffectSlot> slots, IEnumerable<EffectModel> toShow, EffectContextType contextType, int contextId,
            bool setAsLast = false
        )
        {
            var i = 0;

            foreach (var effectModel in toShow)
            {
                var slot = GetOrCreate(slots, i++);

                slot.SetUp(effectModel, contextType, contextId);

                if (setAsLast)
                {
                    slot.transform.SetAsLastSibling();
                }
            }

            HideRest(slots, i);
        }

        /// <summary>
        /// Takes effect names and resolves each through Settings.GetEffect before setup.
        /// </summary>
        protected void SetUpEffects(List<EffectSlot> slots, IEnumerable<string> toShow, bool setAsLast = false)
        {
            var i = 0;

            foreach (var effect in toShow)
            {
                var effectModel = Settings.GetEffect(effect);
                var slot = GetOrCreate(slots, i++);

                slot.SetUp(effectModel);

                if (setAsLast)
                {
                    slot.transform.SetAsLastSibling();
                }
            }

            HideRest(slots, i);
        }

        protected void PlayRegularClickSound()
        {
            SoundsManager.PlayButtonSound();
        }

        protected void PlayFailedClickSound()
        {
            SoundsManager.PlayFailedSound();
        }

        public void SetAsFirst()
        {
            transform.SetAsFirstSibling();
        }

        public void SetAsLast()
        {
            transform.SetAsLastSibling();
        }

        /// <summary>
        /// Includes inactive children through the true argument, switches off light probes,
        /// reflection probes and dynamic occlusion on every MeshRenderer, and passes each renderer
        /// to SetAsDirty.
        /// </summary>
        protected void EditorSetUpMeshes()
        {
            var renderers = GetComponentsInChildren<MeshRenderer>(true);

            foreach (var renderer in renderers)
            {
                renderer.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
                renderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
                renderer.allowOcclusionWhenDynamic = false;
                SetAsDirty(renderer);
            }
        }

        /// <summary>
        /// Size of the rect in its local space, read through the virtual RectTransform property.
        /// </summary>
        public virtual Vector2 GetRectSize()
        {
            return RectTransform.rect.size;
        }
    }
}
