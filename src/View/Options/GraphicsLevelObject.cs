/*
 * Shows its GameObject only at the graphics levels chosen in levels, re-checking on every graphics
 * level change. Subclasses replace the activation step or add conditions through the virtual
 * methods.
 */
using System;
using Rendania.Model.Options;
using UniRx;
using UnityEngine;

namespace Rendania.View.Options
{
    public class GraphicsLevelObject : MB
    {
        [SerializeField] private GraphicsLevel levels;

        void Start() => PrepareForEvents();

        protected virtual void PrepareForEvents()
        {
            ClientPrefsService.GraphicsLevel.Subscribe(_ => Adjust()).AddTo(this);
        }

        protected virtual void Adjust()
        {
            SetActive(ShouldBeActive());
        }

        protected virtual bool ShouldBeActive() => HasFlag(ClientPrefsService.GraphicsLevel.Value);

        bool HasFlag(GraphicsLevel current)
        {
            // UltraLow keeps every such object active whatever flags are set.
            if (current == GraphicsLevel.UltraLow) return true;
            // levels is a flag set, so any shared bit with the current level means the object is
            // shown.
            return (levels & current) != 0;
        }
    }
}
