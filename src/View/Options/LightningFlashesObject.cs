/*
 * Sets its GameObject active to match the lightning flashes option whenever that option changes.
 */
using System;
using UniRx;

namespace Rendania.View.Options
{
    public class LightningFlashesObject : MB
    {
        void Start()
        {
            ClientPrefsService.LightningFlashes.Subscribe(_ => Adjust()).AddTo(this);
        }

        protected virtual void Adjust()
        {
            SetActive(ClientPrefsService.LightningFlashes.Value);
        }
    }
}
