/*
 * Plays the end cutscene once the meta controller is ready and picks a scream clip from the
 * narration hand type. After duration, or on a back press, it marks the cutscene as played in meta
 * state and loads the world map. Finish can be reached from both the timer and back, and
 * isFinished keeps its work to a single run.
 */
using Cysharp.Threading.Tasks;
using UniRx;
using UnityEngine;
using UnityEngine.Playables;

namespace Rendania.Intro
{
    public class IronmanEndCutsceneController : MB, IBackable
    {
        [SerializeField] private float duration = 34f;

        [SerializeField] private AudioSource screamSource;
        [SerializeField] private PlayableDirector director;
        [SerializeField] private AudioClip maleScreamClip;
        [SerializeField] private AudioClip femaleScreamClip;
        
        private bool isFinished;

        private void Start()
        {
            CallWhenMetaControllerReady(StartCutscene);
        }

        private void StartCutscene()
        {
            director.Play();
            RXService.Timer(duration)
                .Subscribe(_ => Finish())
                .AddTo(this);
            SetUpScream();
        }
        
        private void SetUpScream()
        {
            // Female hand type selects the female clip, and every other value, Undefined included,
            // selects the male clip.
            screamSource.clip = (Hand)MetaStateService.Narration.handType == Hand.Female ? femaleScreamClip : maleScreamClip;
        }

        private void Finish()
        {
            if (isFinished)
                return;
            isFinished = true;
            MetaStateService.Ironman.cutscenePlayed = true;
            Controller.LoadWorldMap().Forget();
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
        private void Reset()
        {
            this.EnsureComponent(director, out director);
        }
    }
}
