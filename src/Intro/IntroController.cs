/*
 * Plays the intro timeline once the meta controller is ready, then loads the game when a timer of
 * length duration fires or when the player triggers back. Start hands StartIntro to
 * CallWhenMetaControllerReady. StartIntro sends the start funnel event, plays the director and
 * schedules Finish. Finish sends the end funnel event and, behind the isFinished check, starts the
 * game load. The timer subscription is tied to this component with AddTo, so it is disposed when
 * the object is destroyed.
 */
using Cysharp.Threading.Tasks;
using UniRx;
using UnityEngine;
using UnityEngine.Playables;

namespace Rendania.Intro
{
    public class IntroController : MB, IBackable
    {
        [SerializeField] private float duration = 34f;

        [SerializeField] private PlayableDirector director;

        /// <summary>
        /// Set by the first Finish, so the timer and a back press cannot both start a load.
        /// </summary>
        private bool isFinished;

        private void Start()
        {
            CallWhenMetaControllerReady(StartIntro);
        }

        private void StartIntro()
        {
            SendStartAnalytics();
            director.Play();
            RXService.Timer(duration)
                .Subscribe(_ => Finish())
                .AddTo(this);
        }

        private void Finish()
        {
            SendEndAnalytics();
            if (isFinished)
                return;
            Log.Info("[Debug] Load Game from Intro");
            isFinished = true;
            Controller.LoadGame().Forget();
        }

        private void OnEnable()
        {
            BackableService.Register(this);
        }

        private void OnDisable()
        {
            BackableService.Unregister(this);
        }

        void IBackable.Back()
        {
            Finish();
        }

        private void SendStartAnalytics()
        {
            AnalyticsService.Funnel.IntroStarted();
        }
        
        private void SendEndAnalytics()
        {
            AnalyticsService.Funnel.IntroFinished();
        }

        private void Reset()
        {
            this.EnsureComponent(director, out director);
        }
    }
}
