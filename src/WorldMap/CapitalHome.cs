/*
 * World-map home building that appears only while the home meta perk is enabled. It shows an extra
 * marker while narration has important topics. On click it opens either the gender pick popup or
 * the home popup, through world blackboard subjects. The view refreshes after map setup, whenever
 * the goals popup closes and whenever a home popup close is requested. A slow update switches the
 * click collider off while any popup is open.
 */
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rendania.WorldMap
{
    public class CapitalHome : WorldMB, IPointerClickHandler
    {
        [SerializeField] private Collider2D clickCollider;
        [SerializeField] private GameObject activeContent;

        private void Start()
        {
            CallWhenMapReady(SetUp);
            SetUpSlowUpdate(SlowUpdate);
        }

        private void SetUp()
        {
            PrepareForEvents();
            UpdateView();
        }
        
        private void PrepareForEvents()
        {
            // AddTo disposes these subscriptions only when the object is destroyed. They keep
            // firing after SetActive(false) and can show the home again once it unlocks.
            BlackboardService.GoalsPopupClosed.Subscribe(_ => UpdateView()).AddTo(this);
            WorldBlackboardService.HomePopupCloseRequested.Subscribe(_ => UpdateView()).AddTo(this);
        }

        private void UpdateView()
        {
            SetActive(IsUnlocked());
            
            if (IsUnlocked())
            {
                activeContent.SetActive(NarrationService.HasAnyImportantTopics());
            }
        }
        
        private bool IsUnlocked() => MetaPerksService.IsHomeEnbabled();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!GenderPicked())
            {
                OpenGenderPickPopup();
                return;
            }
            
            OpenPopup();
        }

        private bool GenderPicked() => (Hand)MetaStateService.Narration.handType != Hand.Undefined;

        private void OpenGenderPickPopup()
        {
            WorldBlackboardService.GenderPickPopupRequested.OnNext();
        }

        private void OpenPopup()
        {
            WorldBlackboardService.HomePopupRequested.OnNext();
        }

        private void SlowUpdate()
        {
            clickCollider.enabled = ShouldBeInteractable();
        }
        
        private bool ShouldBeInteractable() => !PopupsService.AnyPopupActive();

        private void EditorSetUp()
        {
            this.EnsureComponent(clickCollider, out clickCollider);
            EnsureComponent(activeContent, out activeContent, "ActiveTopicsContent");
        }
    }
}
