/*
 * Base for strategies that give a narration topic a priority number.
 */
using System;
using UnityEngine;
using Cysharp.Threading.Tasks;
using UniRx;

namespace Rendania.Model.Narration {
  [Serializable]
  public abstract class TopicPrio : Services.Serviceable {

    public abstract int GetPrio(TopicModel topic);

  }
}
