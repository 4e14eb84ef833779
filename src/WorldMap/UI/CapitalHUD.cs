/*
 * Capital panel header showing meta level and experience, with a close button. Stats are filled
 * once the map is ready on every enable, and refreshed when the meta rewards popup closes. Closing
 * only raises an event; it does not hide this object.
 */
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI
{
    public class CapitalHUD : WorldMB
    {
        [SerializeField] TMP_Text levelText;
        [SerializeField] TMP_Text expText;
        [SerializeField] Button closeButton;

        void Start()
        {
            StartButtons();
            PrepareForEvents();
        }

        void OnEnable()
        {
            CallWhenMapReady(SetUp);
            // Plays on every enable, independent of the map-ready wait.
            PlayShowSound();
        }

        void StartButtons()
        {
            closeButton
                .OnClickAsObservable()
                .Subscribe(_=>Close())
                .AddTo(this);
        }

        void PrepareForEvents()
        {
            BlackboardService.MetaRewardsPopupClosed
                .Subscribe(_=>SetUpStats())
                .AddTo(this);
        }

        void SetUp()
        {
            SetUpStats();
        }

        void SetUpStats()
        {
            levelText.text = GetText("WorldUI_CapitalPanel_Level", MetaStateService.Level.level);
            expText.text = GetText("WorldUI_CapitalPanel_Exp", MetaStateService.Level.exp, MetaStateService.Level.targetExp);
        }

        void Close()
        {
            WorldBlackboardService.OnCapitalClosed.OnNext(Unit.Default);
        }

        void PlayShowSound()
        {
            SoundsManager.PlaySoundEffect(Sounds.CapitalShow);
        }

        void EditorSetUp()
        {
            this.EnsureComponent(levelText, out levelText, "Stats/LevelText");
            this.EnsureComponent(expText, out expText, "Stats/ExpText");
            this.EnsureComponent(closeButton, out closeButton, "CloseButton");
        }
    }
}
