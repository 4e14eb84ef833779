/*
 * A popup that shows the home NPC panel and the unlocked decorations. It opens on home popup
 * requests and closes on close requests from the world blackboard; while active it forwards
 * narration dialogue and branch requests to the NPC panel, which renders them. Showing registers
 * it with the back service and hiding unregisters it, but the back action itself only plays a
 * failed-click sound.
 */
using Cysharp.Threading.Tasks;
using Rendania.Model.Narration;
using Rendania.WorldMap;
using Rendania.View.Popups;
using UniRx;
using UnityEngine;
using Rendania.Narration.UI;

namespace Rendania.WorldMap.UI
{
	public class HomePopup : Rendania.View.Popups.Popup, IWorldObject, IBackable
	{
		[UnityEngine.SerializeField]
        private NPCPanel npcPanel;

        [UnityEngine.SerializeField]
        private BaseHomeDecoration[] decorations;

        protected override void Start()
        {
            base.Start();
            PrepareForEvents();
        }

        /// <summary>
        /// Every subscription is tied to this object's lifetime through AddTo, so each one ends
        /// when the popup is destroyed.
        /// </summary>
        private void PrepareForEvents()
        {
            this.GetWorldBlackboardService().HomePopupCloseRequested
                .WhenActive(this)
                .Subscribe(Unit => Hide())
                .AddTo(this);

            this.GetWorldBlackboardService().HomePopupRequested
                .WhenActive(this)
                .Subscribe(Unit => Show())
                .AddTo(this);

            this.GetNarrationBlackboardService().OnDebugTopicRequested
                .WhenActive(this)
                .Subscribe(debugTopic => ShowDebug(debugTopic))
                .AddTo(this);

            this.GetNarrationBlackboardService().OnDialogueRequested
                .WhenActive(this)
                .Subscribe(dialogue => OnDialogueRequested(dialogue))
                .AddTo(this);

            this.GetNarrationBlackboardService().OnBranchRequested
                .WhenActive(this)
                .Subscribe(branch => OnBranchRequested(branch))
                .AddTo(this);
        }

        public void Show()
        {
            // The NPC panel is set up before the decorations and the show animation, and the
            // panel's setup starts the NPC conversation.
            SetUpNPC();
            SetUpDecorations();
            RegisterBack();
            AnimateShow();
        }

        public void ShowDebug(TopicModel topic)
        {
            Show();
            // The transition runs after Show, so the NPC panel is already set up when the topic's
            // transition runs.
            topic.OnTransition();
        }

        private void SetUpNPC()
        {
            npcPanel.SetUp();
        }

        private void SetUpDecorations()
        {
            foreach (var decoration in decorations)
            {
                decoration.SetUp();
            }
        }

        protected override GameObject GetMainParent()
        {
            return content.gameObject;
        }

        private void OnDialogueRequested(DialogueModel dialogue)
        {
            npcPanel.OnDialogueRequested(dialogue);
        }

        private void OnBranchRequested(BranchModel branch)
        {
            npcPanel.OnBranchRequested(branch);
        }

        protected override Rendania.Model.Sound.SoundModel GetShowSound()
        {
            return Sounds.HomePopupShow;
        }

        public override void Hide()
        {
            PlayHideSound();
            // Unregistering here pairs with RegisterBack in Show, which keeps the back
            // registration balanced across each show and hide.
            UnregisterBack();
            base.Hide();
        }

        private void PlayHideSound()
        {
            SoundsManager.PlaySoundEffect(Sounds.HomePopupHide);
        }

        #region IBackable

        private void RegisterBack()
        {
            BackableService.Register(this);
        }
        
        private void UnregisterBack()
        {
            BackableService.Unregister(this);
        }
        
        public void Back()
        {
            // Back does not close the popup; it only plays the failed-click sound, so closing goes
            // through the close request or Hide.
            PlayFailedClickSound();
        }

        #endregion

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent(ref npcPanel, "Content/NPC");
            this.EnsureArray(ref decorations);

            // Every BodyPose under the popup is deactivated during editor setup, including objects
            // that are already inactive.
            var bodyparts = GetComponentsInChildren<BodyPose>(includeInactive: true);
            foreach (BodyPose bodypart in bodyparts)
            {
                bodypart.Deactivate();
            }
        }
	}
}
