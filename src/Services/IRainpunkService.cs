/*
 * Declares water queries per WaterModel, such as amount left, tank fullness and capacity, plus
 * workshop water use and a blight-spawn check.
 */
using Rendania.Buildings;
using Rendania.Model;

namespace Rendania.Services {
	public interface IRainpunkService : IGameService {
		bool HasWater( WaterModel water );
		void UseWater( Workshop workshop );
		int  CountWaterLeft( WaterModel water );
		int  GetWaterPerCysts();
		bool AreTanksFull( WaterModel water );
		int  CountTanksCapacity( WaterModel water );
		bool IsWaterSpawningBlight();
	}
}
