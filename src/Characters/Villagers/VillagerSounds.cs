/*
 * Holds the sound references for a fighter villager's hold and fire sounds.
 */
using Rendania.Model.Sound;

namespace Rendania.Characters.Villagers
{
  public class VillagerSounds : GameMB
  {
    /* FIELDS */

    public SoundRef fighterHoldSound, fighterFireSound;
  }
}
