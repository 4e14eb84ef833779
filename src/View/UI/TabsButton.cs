/*
 * One tab header that calls back its owner when clicked and, when picked or unpicked, drives the
 * animator's Picked flag and shows or hides its content object. The owner decides which tab is
 * picked through Pick and Unpick.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Rendania.View.UI
{
    public class TabsButton : MB
    {
        [SerializeField] private Button button;
        [SerializeField] private Animator animator;
        [SerializeField] private GameObject content;

        private Action<TabsButton> onClick;

        public void Start()
        {
            button.AddCallback(OnClick);
        }

        private void OnEnable()
        {
            // Restores the animator's Picked flag from the content's visibility each time the
            // object is enabled, keeping the two in step.
            animator.SetBool("Picked", content.activeSelf);
        }

        public void SetUp(Action<TabsButton> onClick)
        {
            this.onClick = onClick;

            // Every tab starts unpicked; the owner then picks one.
            Unpick();

            SetActive(true);
        }

        public void Pick()
        {
            animator.SetBool("Picked", true);
            content.SetActive(true);
        }

        public void Unpick() {
            animator.SetBool("Picked", false);
            content.SetActive(false);
        }

        public void OnClick()
        {
            onClick?.Invoke(this);
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(button, out button);
            this.EnsureComponent(animator, out animator);

            // Content is looked up by the button's name with every "Button" removed plus
            // "Content", so SettingsButton looks for SettingsContent.
            EnsureComponent(content, out content, name.Replace("Button", "") + "Content", 2);
        }
    }
}
