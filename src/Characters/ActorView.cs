/*
 * Shows an actor on screen. Visibility switches the UI object and every model parent as a group.
 * Status icons are shown by switching the parent of a positive or a negative icon. State reaches
 * the Animator through bool, trigger and float parameters, and these are set only while the game
 * is active.
 */
using Rendania.Characters.Villagers;
using Rendania.Model;
using UnityEngine;

namespace Rendania.Characters
{
    public class ActorView : GameMB
    {
        [SerializeField] Animator animator;
        [SerializeField] GameObject uiParent;
        [SerializeField] SpriteSizeAdjuster positiveStatusIcon;
        [SerializeField] SpriteSizeAdjuster negativeStatusIcon;

        [Header("Manual Ref")]
        [SerializeField] GameObject[] modelParents;


        public void ShowModel()
        {
            uiParent.SetActive(true);
            foreach (GameObject modelParent in modelParents)
            {
                modelParent.SetActive(true);
            }
        }


        public void HideModel()
        {
            uiParent.SetActive(false);

            foreach (GameObject modelParent in modelParents)
            {
                modelParent.SetActive(false);
            }
        }


        public void ShowStatus(Sprite icon, bool isPositive)
        {
            var statusIcon = GetStatusIcon(isPositive);
            statusIcon.SetSprite(icon);
            // The icon's parent object is the one switched on, and HideStatus switches off that
            // same parent.
            statusIcon.transform.parent.SetActive(true);
        }


        public void HideStatus(bool isPositive)
        {
            var statusIcon = GetStatusIcon(isPositive);
            statusIcon.transform.parent.SetActive(false);
        }


        SpriteSizeAdjuster GetStatusIcon(bool isPositive)
        {
            if (!isPositive) return negativeStatusIcon;
            return positiveStatusIcon;
        }


        public void Show(string flagName, bool value = true)
        {
            SetBool(flagName, value);
        }


        /// <summary>
        /// Animator parameters change only while IsGameActive is true; otherwise the call does
        /// nothing. SetTrigger and SetFloat follow the same rule.
        /// </summary>
        protected void SetBool(string flagName, bool value)
        {
            if (IsGameActive)
            {
                animator.SetBool(flagName, value);
            }
        }


        protected void SetTrigger(string flagName)
        {
            if (IsGameActive)
            {
                animator.SetTrigger(flagName);
            }
        }


        protected void SetFloat(string flagName, float value)
        {
            if (IsGameActive)
            {
                animator.SetFloat(flagName, value);
            }
        }


        public void ShowVelocity(Vector3 velocity)
        {
            // Only the speed reaches the animator: a velocity of (3, 0, 4) sets Velocity to 5.
            SetFloat("Velocity", velocity.magnitude);
        }


        public virtual void ShowCarriedGood(Good carriedGood)
        {
            // CarryingGoods is true for any good other than none.
            SetBool("CarryingGoods", !carriedGood.IsNone());
        }


        protected virtual void EditorSetUp()
        {
            // Each reference is passed to EnsureComponent together with its child path,
            // Rotator/Container/Model for the animator and UI for the UI parent.
            this.EnsureComponent(animator, out animator, "Rotator/Container/Model");
            EnsureComponent(uiParent, out uiParent, "UI");
        }
    }
}
