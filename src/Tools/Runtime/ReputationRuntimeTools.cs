/*
 * Static console helpers that forward reputation changes to ReputationService. Gains are tagged
 * with the Other or Resolve source, and penalties are tagged Other with the last flag set to
 * false.
 */
using Rendania.Model;
using Rendania.Services;
using QFSW.QC;

namespace Rendania.Tools.Runtime
{
	public class ReputationRuntimeTools : Serviceable
	{
		public static void AddReputation(float amount) { ReputationService.AddReputationPoints(amount, ReputationChangeSource.Other); }
		public static void AddResolveReputation(float amount) { ReputationService.AddReputationPoints(amount, ReputationChangeSource.Resolve); }
		public static void AddReputationPenalty(float amount) { ReputationService.AddReputationPenalty(amount, ReputationChangeSource.Other, false); }
	}
}
