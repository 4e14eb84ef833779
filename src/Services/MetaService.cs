/*
 * Abstract base that meta services derive from; adds no members of its own.
 */
using Rendania.Model.Configs;
using Rendania.Model.Meta;
using Rendania.Model.State;
using Cysharp.Threading.Tasks;

namespace Rendania.Services
{
    public abstract class MetaService : Service, IMetaService
    {
    }
}
