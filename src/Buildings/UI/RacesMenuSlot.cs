/*
 * One race in the races menu. It shows the race icon (greyscale when the race isn't allowed), a
 * count refreshed every frame while the content is visible, and up to two tag icons. The tag icons
 * are for visible building tags at the left or right worker position that the race has
 * characteristics for. Hovering lights the highlight only for allowed races. A click hands the
 * slot to the menu's callback, which reads the race through GetRace. Show and Hide swap the
 * content and the empty marker while the GameObject stays active.
 */
using Rendania.Model;
using Rendania.View.HUD;
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rendania.Buildings.UI
{
    public class RacesMenuSlot: GameMB, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] GameObject content;
        [SerializeField] GameObject emptyMarker;
        [SerializeField] Button button;
        [SerializeField] Image raceIcon;
        [SerializeField] TMP_Text counter;
        [SerializeField] GameObject highlight;
        [SerializeField] Image leftTagIcon;
        [SerializeField] Image rightTagIcon;

        Building building;
        RaceModel race;
        bool isAllowed;
        Action<RacesMenuSlot> onClick;


        void Start()
        {
            button.AddCallback(OnClick);
        }


        public void SetUp(Building building, RaceModel race, bool isAllowed, Action<RacesMenuSlot> onClick)
        {
            this.building = building;
            this.race = race;
            this.isAllowed = isAllowed;
            // SetUp may run again on the same slot, so the stored building, race, allowed flag and
            // callback are replaced.
            this.onClick = onClick;

            SetUpButton();
            SetUpIcon();
            SetUpTags();
            UpdateHighlight(false);
            // Update runs before Show. If the content is still inactive from an earlier Hide, the
            // counter is first filled on a later frame's Update.
            Update();
            Show();
            SetActive(true);
        }


        void SetUpIcon()
        {
            raceIcon.sprite = race.roundIcon;
            // A null material makes the Image use its default UI material.
            raceIcon.material = isAllowed ? null : MB.Prefabs.UIGreyscaleMaterial;
        }


        void SetUpButton()
        {
            // A disallowed race's button is non-interactable, so the button alone doesn't trigger
            // OnClick for it.
            button.interactable = isAllowed;
        }


        void SetUpTags()
        {
            SetTagIcon(leftTagIcon, GetTag(BuildingTagIconPosition.Left));
            SetTagIcon(rightTagIcon, GetTag(BuildingTagIconPosition.Right));
        }


        BuildingTagModel GetTag(BuildingTagIconPosition position)
        {
            // Takes the first matching tag for that side and returns null when none match.
            return building.BuildingModel.tags
                .FirstOrDefault(t => t.visible && t.workerSlotPositon == position && race.HasCharacteristicsFor(t));
        }


        void SetTagIcon(Image icon, BuildingTagModel model)
        {
            icon.sprite = model?.icon;
            // With no tag, the icon's parent is hidden and the sprite is cleared.
            icon.SetParentActive(model != null);
        }


        void Update()
        {
            // Hidden slots skip the per-frame count lookup.
            if (!content.activeSelf)
            {
                return;
            }

            UpdateCounter();
        }


        void UpdateCounter()
        {
            counter.text = VillagersService.GetDefaultProfessionAmount(race.Name).ToString();
        }


        public void OnPointerEnter(PointerEventData eventData)
        {
            // Hover lights the highlight only for allowed races.
            UpdateHighlight(isAllowed);
        }


        public void OnPointerExit(PointerEventData eventData)
        {
            UpdateHighlight(false);
        }


        void UpdateHighlight()
        {
            UpdateHighlight(isAllowed);
        }


        void UpdateHighlight(bool isActive)
        {
            highlight.SetActive(isActive);
        }

        public RaceModel GetRace()
        {
            return race;
        }

        public void OnClick()
        {
            // Passes the slot itself, so the receiver gets both the race and the slot.
            onClick(this);
        }


        void Show()
        {
            content.SetActive(true);
            emptyMarker.SetActive(false);
        }


        /// <summary>
        /// Only the content is swapped for the empty marker, so the slot keeps its place in the
        /// menu layout.
        /// </summary>
        public void Hide()
        {
            content.SetActive(false);
            emptyMarker.SetActive(true);
        }


        protected virtual void EditorSetUp()
        {
            EnsureComponent(content, out content, "Content");
            EnsureComponent(emptyMarker, out emptyMarker, "EmptyMarker");
            this.EnsureComponent(button, out button, "Content");
            this.EnsureComponent(raceIcon, out raceIcon, "Content/Mask/Icon");
            this.EnsureComponent(counter, out counter, "Content/Counter");
            EnsureComponent(highlight, out highlight, "Content/Highlight");
            this.EnsureComponent(leftTagIcon, out leftTagIcon, "Content/LeftTagIcon/Icon");
            this.EnsureComponent(rightTagIcon, out rightTagIcon, "Content/RightTagIcon/Icon");

            // The highlight starts off until hovered.
            highlight.SetActive(false);
        }
    }
}
