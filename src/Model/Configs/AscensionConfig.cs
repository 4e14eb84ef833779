/*
 * Editor asset that builds each ascension difficulty's modifier list from a per-level table of
 * effects, then marks each changed difficulty dirty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rendania.Model.Configs
{
  [CreateAssetMenu( menuName = "Rendania/Configs/Ascension" )]
  public class AscensionConfig : SO
  {
    [Header( "Effects Helper" )]
    [SerializeField]
    AscensionEffect[] modifiers;

    /// <summary>
    /// Loads the editor settings and rewrites only the difficulties flagged as ascension.
    /// </summary>
    private void SetModifiers()
    {
      var settings = Settings.LoadEditorSettings( true );

      foreach( var d in settings.difficulties )
      {
        if ( d.isAscension )
        {
          List<AscensionModifierModel> ascModifiers = new();
          // The list is cumulative: ascensionIndex 2 gets the modifiers of levels 0, 1 and 2 in
          // that order, and an index past the end of the array throws.
          for ( int i = 0; i <= d.ascensionIndex; i++ )
            ascModifiers.AddRange( modifiers[i].modifiers );

          d.modifiers = ascModifiers.ToArray();
          d.SetAsDirty();
        }
      }
    }

    class AscensionEffect
    {
      public AscensionModifierModel[] modifiers;
    }
  }
}
