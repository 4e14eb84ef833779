/*
 * Presentation side of a villager: it plays racial sounds when the villager is picked, changes
 * profession or dies, sets the animator's die trigger and its building and labor bools, and shows
 * or hides a name label.
 */
using Rendania.Model.Sound;
using TMPro;
using UnityEngine;

namespace Rendania.Characters.Villagers
{
  public class VillagerView : ActorView
  {
    /* FIELDS */

#pragma warning disable 0649
    [Header("VIllager Sounds")]
    [SerializeField]
    RacialSound pickSound;
    [SerializeField]
    RacialSound professionChangeSound;
    [SerializeField]
    RacialSound deathSound;
    [SerializeField]
    TMP_Text nameText;
#pragma warning restore 0649

    /* API */

    public void ShowChangingProfession(bool isDefault, bool manual)
    {
      // Sounds only for a manual change to a non-default profession.
      if (!isDefault && manual)
        MB.SoundsManager.PlaySoundEffect(professionChangeSound.GetSound());
    }

    public void ShowDying(bool showDying, SoundModel extraSound)
    {
      if (showDying)
        SetTrigger("Die");

      // The null-conditional allows a missing death sound without throwing.
      if (showDying)
        MB.SoundsManager.Play3DSoundEffect(deathSound?.GetSound(), Position);

      // The extra sound plays whether or not the death animation is shown.
      if (extraSound != null)
        MB.SoundsManager.Play3DSoundEffect(extraSound, Position);
    }

    public void ShowPicked(bool isAlive)
    {
      // Picking a dead villager plays no sound.
      if (!isAlive)
        return;

      MB.SoundsManager.PlaySoundEffect(pickSound.GetSound());
    }

    public void ShowBuilding(bool value)
    {
      SetBool("Building", value);
    }

    public void ShowManualLabor(bool value)
    {
      // The animator bool is named "Using", not "ManualLabor".
      SetBool("Using", value);
    }

    public void ShowName(string name)
    {
      nameText.text = name;
      nameText.SetActive(true);
    }

    public void HideName()
    {
      // Clears the text as well as hiding the label, so old names are not shown again.
      nameText.text = null;
      nameText.SetActive(false);
    }
  }
}
