/*
 * Gives any IWorldObject access to the world controller and to each world service. Every method
 * ignores obj and goes through the static WorldController.Instance, so all objects get the same
 * services, and a call on a null IWorldObject still works. Each service getter goes through
 * GetWorldServices.
 */
using Rendania.Controller;
using Rendania.Services.Narration;
using Rendania.Services.World;

namespace Rendania.WorldMap
{
    public static class IWorldObjectExtensions
    {
        /// <summary>
        /// Instance is read again on every call, so each getter follows whichever controller is
        /// current at the moment of the call.
        /// </summary>
        public static IWorldController GetWorldController(this IWorldObject obj)
            => WorldController.Instance;
        
        public static IWorldServices GetWorldServices(this IWorldObject obj)
            => obj.GetWorldController().WorldServices;
        
        public static IWorldMapService GetWorldMapService(this IWorldObject obj)
            => obj.GetWorldServices().WorldMapService;
        
        public static IWorldBlackboardService GetWorldBlackboardService(this IWorldObject obj)
            => obj.GetWorldServices().WorldBlackboardService;

        public static ICapitalService GetCapitalService(this IWorldObject obj)
            => obj.GetWorldServices().CapitalService;

        public static IWorldTutorialService GetWorldTutorialService(this IWorldObject obj)
            => obj.GetWorldServices().WorldTutorialService;
        
        public static IWorldPollsService GetWorldPollsService(this IWorldObject obj)
            => obj.GetWorldServices().WorldPollsService;
        
        public static IWorldCalendarService GetWorldCalendarService(this IWorldObject obj)
            => obj.GetWorldServices().WorldCalendarService;

        public static IWorldAnalyticsService GetWorldAnalyticsService(this IWorldObject obj)
            => obj.GetWorldServices().WorldAnalyticsService;

        public static IWorldSealsService GetWorldSealsService(this IWorldObject obj)
            => obj.GetWorldServices().WorldSealsService;

        public static INarrationBlackboardService GetNarrationBlackboardService(this IWorldObject obj)
            => obj.GetWorldServices().NarrationBlackboardService;
    }
}
