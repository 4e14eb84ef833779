/*
 * Lists the two ways to handle a corrupted save: Backup or Delete.
 */
using Rendania.Model.Configs;
using Rendania.Model.Orders;
using Rendania.Services;

namespace Rendania.Model.SaveSupport
{
	public enum SaveCorruptionDecision
	{
		Backup,
		Delete
	}
}
