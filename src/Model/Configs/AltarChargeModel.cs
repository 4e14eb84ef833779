/*
 * Serializable holder for a single reputation index tied to an altar charge.
 */
using System;

namespace Rendania.Model.Configs
{
  [Serializable]
  public class AltarChargeModel
  {
    public int reputationIndex;
  }
}
