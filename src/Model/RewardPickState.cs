/*
 * Saved state of an effect reward pick: date, seed, extra flag, id, view configuration and option
 * names. The interface properties are JsonIgnore so only the fields are serialized.
 */
using System.Collections.Generic;
using Rendania.Model.State;
using Newtonsoft.Json;

namespace Rendania.Model
{
    public class RewardPickState : IPickState
    {
        public GameDate date;
        public int seed;
        public bool isExtra;
        public int id;
        public string viewConfiguration;
        public List<string> options;

        [JsonIgnore]
        public int Id => id;

        [JsonIgnore]
        public int OptionsAmount => options.Count;

        [JsonIgnore]
        public PickStateType Type => PickStateType.Effect;
    }
}
