/*
 * A pick state that stores only an id, an option count and a type, and exposes them through
 * JsonIgnore properties.
 */
using Newtonsoft.Json;

namespace Rendania.Model
{
    public class SimplePickState : IPickState
    {
        public int id;
        public int optionsAmount;
        public PickStateType type;


        [JsonIgnore]
        public int Id => id;

        [JsonIgnore]
        public int OptionsAmount => optionsAmount;

        [JsonIgnore]
        public PickStateType Type => type;
    }
}
