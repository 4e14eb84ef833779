namespace Rendania.Services
{
	/// <summary>
	/// Keeps the previous session's player log.
	/// </summary>
	public interface IExperimentalLogsService : IService
	{
	}
}
