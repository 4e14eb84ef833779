namespace Rendania.Services
{
	/// <summary>
	/// Sends platform achievements for completed goals.
	/// </summary>
	public interface IAchivsService : IMetaService
	{
	}
}
