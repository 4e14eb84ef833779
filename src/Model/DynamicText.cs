/*
 * Base for assets that produce display text on demand.
 */
using Cysharp.Threading.Tasks;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Model {
  public abstract class DynamicText : SO {

    public abstract string GetDynamicText();

  }
}
