using System;
using UniRx;

namespace Rendania.View.Options
{
    /// <summary>
    /// Shows screen fog only when both the graphics level allows it and the screen fog option is
    /// on, re-checking when either setting changes.
    /// </summary>
    public class ScreenFog : GraphicsLevelObject
    {
        protected override void PrepareForEvents()
        {
            base.PrepareForEvents();
            ClientPrefsService.ScreenFog.Subscribe(_ => Adjust()).AddTo(this);
        }

        protected override bool ShouldBeActive() => base.ShouldBeActive() && ClientPrefsService.ScreenFog.Value;
    }
}
