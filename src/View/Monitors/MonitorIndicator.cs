/*
 * Plays a particle effect when the game blackboard requests a monitor indicator for this object's
 * location. It starts hidden. Each matching request activates it and clears and replays the
 * particles, children included, so a repeated request restarts the effect.
 */
using UnityEngine;
using UniRx;
using Rendania.Services;

namespace Rendania.View.Monitors
{
    public class MonitorIndicator : GameMB
    {
        [SerializeField] MonitorIndicatorLocation location;
        [SerializeField] ParticleSystem particle;
        
        
        
        void Start()
        {
            GameBlackboardService.OnMonitorIndicatorRequested
                .Where(l => l == location)
                .Subscribe(_ => Animate())
                .AddTo(this);
            
            SetActive(false);
        }

        void Animate()
        {
            SetActive(true);

            particle.Clear(withChildren: true);
            particle.Play(withChildren: true);
        }

        
        void Reset()
        {
            this.EnsureComponent(ref particle, "Effect");
        }
    }
}
