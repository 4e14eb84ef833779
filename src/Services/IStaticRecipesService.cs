/*
 * Declares lookups, by good name, of buildings that source a good and institutions that sink it.
 */
using Rendania.Buildings;
using Rendania.Model.SaveSupport;
using System.Collections.Generic;

namespace Rendania.Services {
	public interface IStaticRecipesService : IMetaService {

		List<BuildingModel> GetSourcesFor( string goodName );
		List<BuildingModel> GetInstitutionsSinksFor( string goodName );
	}
}
