using Rendania.Controller;
using Rendania.Model.Sound;
using Rendania.Sound;

namespace Rendania
{
    /// <summary>
    /// Every lookup goes through the MainController singleton and ignores obj, so these are valid
    /// only while the main controller exists.
    /// </summary>
    public static class IObjectExtensions
    {
        public static ISoundsManager GetSoundsManager(this IObject obj)
            => MainController.Instance.SoundsManager;

        public static SoundReferences GetSounds(this IObject obj)
            => MainController.Instance.Sounds;
    }
}
