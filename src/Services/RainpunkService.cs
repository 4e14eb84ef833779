/*
 * Handles water use by workshop engines: it takes water from the main storage, counts usage toward
 * blight cysts and reports tank levels. After loading, it updates every workshop's engines once
 * per frame through a subscription disposed with the service.
 */
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.Model;
using Rendania.World;
using UniRx;

namespace Rendania.Services
{
    public class RainpunkService : GameService, IRainpunkService
    {
        public void UseWater(Workshop workshop)
        {
            Serviceable.StorageService.Main.Take(workshop.GetWaterType().ToGood());
            AddBlight(workshop);

            Serviceable.GameBlackboardService.OnWaterUsed.OnNext(workshop);
        }

        private void AddBlight(Workshop workshop)
        {
            if (!IsWaterSpawningBlight())
                return;

            workshop.state.waterUsed++;

            // Counts water per workshop and turns it into cysts. Example with 3 water per cyst:
            // the count goes 1, 2, 3, then 3 is subtracted back to 0 and one cyst is added.
            // Subtracting instead of zeroing keeps any surplus, but each call adds at most one
            // cyst.
            if (workshop.state.waterUsed >= GetWaterPerCysts())
            {
                workshop.state.waterUsed -= GetWaterPerCysts();
                Serviceable.BlightService.AddCysts(workshop, 1);
            }
        }

        public bool IsWaterSpawningBlight() =>
            Serviceable.ConditionsService.IsBlightActive()
            && Serviceable.EffectsService.GetBlightRate() > 0
            && Serviceable.EffectsService.GetEnginesBlightRate() > 0;

        public int GetWaterPerCysts() => Serviceable.EffectsService.GetWaterPerCyst();

        public bool HasWater(WaterModel water) => Serviceable.StorageService.Main.IsAvailable(water.good.Name, 1);

        public int CountWaterLeft(WaterModel water) => Serviceable.StorageService.Main.GetAmount(water.good.Name);

        protected override UniTask OnLoading()
        {
            Serviceable.GameServices.AddLoadingCallback(PrepareUpdate);
            return base.OnLoading();
        }

        private void PrepareUpdate()
        {
            Serviceable.RXService.EveryUpdate().Subscribe(_ => SelfUpdate())
                .AddTo(destroyDisposables);
        }

        private void SelfUpdate()
        {
            foreach (var workshop in Serviceable.BuildingsService.Workshops.Values)
                workshop.UpdateEngines();
        }

        public bool AreTanksFull(WaterModel water) => CountWaterLeft(water) >= CountTanksCapacity(water);

        /// <summary>
        /// Sums the bonus capacity, the extractors that draw this water type, and every rain
        /// catcher whatever its type. Example: a bonus of 10, one matching extractor of 20 and two
        /// catchers of 15 give 60.
        /// </summary>
        public int CountTanksCapacity(WaterModel water)
        {
            int count = Serviceable.StateService.Effects.bonusWaterTanksCapacity;

            foreach (var extractor in Serviceable.BuildingsService.Extractors.Values)
                if (extractor.GetWaterType() == water)
                    count += extractor.GetTankCapacity();

            foreach (var rainCatcher in Serviceable.BuildingsService.RainCatchers.Values)
                count += rainCatcher.model.baseTankCapacity;

            return count;
        }
    }
}
