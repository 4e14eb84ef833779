/*
 * An IService with one method that applies an EffectModel.
 */
using Rendania.Model;

namespace Rendania.Services
{
  public interface IBackgroundEffectsService : IService
  {
    void Apply(EffectModel effect);
  }
}
