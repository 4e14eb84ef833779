// Namespaces that the files import but that hold none of the types they use; they are declared
// here, empty, so those imports resolve. A name that would hide a type or namespace the files use
// (Rendania.Camera would hide UnityEngine.Camera, Rendania.Services.Debug UnityEngine.Debug,
// Rendania.Settings the Settings model, Rendania.Tween DOTween's Tween, and so on) is not declared:
// its stale imports are dropped instead.

namespace Rendania.AdventureModels { }
namespace Rendania.Agents.States.Dwellers { }
namespace Rendania.Apps.Meta { }
namespace Rendania.Buildings.Observers { }
namespace Rendania.Buildings.Orders { }
namespace Rendania.Buildings.Terrain { }
namespace Rendania.Buildings.Trade { }
namespace Rendania.Buildings.UI.Edicts { }
namespace Rendania.Buildings.UI.Rewards { }
namespace Rendania.Buildings.UI.WorkplaceTabs { }
namespace Rendania.Buildings.Upgrades.Perks { }
namespace Rendania.Characters.Creatures { }
namespace Rendania.Characters.Villagers.Needs { }
namespace Rendania.Characters.Villagers.States { }
namespace Rendania.Controller.Editor { }
namespace Rendania.Controller.Saver { }
namespace Rendania.Controller.Utils { }
namespace Rendania.Controller.VFX { }
namespace Rendania.Economy { }
namespace Rendania.Effects { }
namespace Rendania.Entities { }
namespace Rendania.Expedition { }
namespace Rendania.Logic.Extractors { }
namespace Rendania.Map { }
namespace Rendania.MapEditor { }
namespace Rendania.MapObjects.Controller { }
namespace Rendania.Meta { }
namespace Rendania.Model.Audio { }
namespace Rendania.Model.Configs.Difficulty { }
namespace Rendania.Model.Cornerstones { }
namespace Rendania.Model.Enums { }
namespace Rendania.Model.Flow { }
namespace Rendania.Model.Generator { }
namespace Rendania.Model.Goods { }
namespace Rendania.Model.Meta.Newcomers { }
namespace Rendania.Model.Optimization { }
namespace Rendania.Model.State.Goals { }
namespace Rendania.Model.State.Stats { }
namespace Rendania.Model.Stats { }
namespace Rendania.Model.Templates { }
namespace Rendania.Model.UI { }
namespace Rendania.MVC.UI.World { }
namespace Rendania.MVC.View { }
namespace Rendania.Onboarding { }
namespace Rendania.Services.Config { }
namespace Rendania.Services.Events { }
namespace Rendania.Services.Input { }
namespace Rendania.Services.IO { }
namespace Rendania.Services.Journal { }
namespace Rendania.Services.Localization { }
namespace Rendania.Services.Queries { }
namespace Rendania.Services.Save { }
namespace Rendania.Services.Saves { }
namespace Rendania.Services.Saving { }
namespace Rendania.Services.Trading { }
namespace Rendania.Services.UI.Tooltips { }
namespace Rendania.Services.Vfx { }
namespace Rendania.Sounds { }
namespace Rendania.Tile { }
namespace Rendania.Tooltips { }
namespace Rendania.Traders { }
namespace Rendania.Traits { }
namespace Rendania.Tutorial.UC { }
namespace Rendania.Tutorial.View { }
namespace Rendania.View.Cam.CameraControllers { }
namespace Rendania.View.CityUI { }
namespace Rendania.View.Collections { }
namespace Rendania.View.Debugging { }
namespace Rendania.View.Events { }
namespace Rendania.View.Grid { }
namespace Rendania.View.HUD.Tooltips.ContentProviders { }
namespace Rendania.View.HUD.Tutorial { }
namespace Rendania.View.Rainpunk { }
namespace Rendania.View.Tooltips { }
namespace Rendania.View.UI.Popups { }
namespace Rendania.View.Warnings { }
namespace Rendania.View.Windows { }
namespace Rendania.World.Regions { }
namespace Rendania.WorldMap.Events { }
namespace Rendania.WorldMap.Services { }
namespace Rendania.WorldMap.UI.Fluxy { }
namespace Rendania.WorldMap.UI.Popups { }
namespace Rendania.WorldNavigation { }
namespace Service.Debug { }
namespace Components { }
namespace UI.Utils { }
namespace eeTools { }

// Types that files import with `using static` but use nothing from; declared here, empty, for the
// same reason.
namespace Rendania { public static class WorldConstants { } }
namespace Rendania.Buildings { public static class SpecialBuildingState { } }
namespace Rendania.Model { public static class Descriptions { } }
namespace Rendania.WorldMap { public static class WorldMapHostile { } }
