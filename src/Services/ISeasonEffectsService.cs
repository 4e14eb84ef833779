/*
 * Declares seasonal effect checks: whether conditional or simple effects are reached, activation
 * progress and charging by name, and minimum hostility from an effect or a base value and sign.
 */
using Rendania.Model;

namespace Rendania.Services {
	public interface ISeasonEffectsService : IService {

		bool IsReached( ConditionalSeasonalEffectModel effect );
		bool IsReached( SimpleSeasonalEffectModel      effect );
		float GetActivationProgress( string seasonalEffectName );
		bool IsCharging( string             seasonalEffectName );
		int GetMinHostility( ISeasonalEffectModel effect );
		int GetMinHostility( int                  baseValue, bool isPositive );
	}
}
