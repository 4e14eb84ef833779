// Stand-in for namespaces that the game's files import but take nothing from: outside packages (MyBox, I2 Localization,
// visual scripting, a text typer, Quantum Console and Odin helpers, engine modules).
// Each holds one internal type only, because a namespace with no type does not reach the assemblies that import it.

namespace I2.Loc
{
    internal static class NamespaceHolder
    {
    }
}

namespace MyBox
{
    internal static class NamespaceHolder
    {
    }
}

namespace QFSW.QC.Actions
{
    internal static class NamespaceHolder
    {
    }
}

namespace QFSW.QC.Utilities
{
    internal static class NamespaceHolder
    {
    }
}

namespace RedBlueGames.Tools.TextTyper
{
    internal static class NamespaceHolder
    {
    }
}

namespace Sirenix.OdinInspector.Modules.Localization
{
    internal static class NamespaceHolder
    {
    }
}

namespace Sirenix.OdinInspector.ValueResolvers.Localization
{
    internal static class NamespaceHolder
    {
    }
}

namespace Sirenix.Utilities
{
    internal static class NamespaceHolder
    {
    }
}

namespace Unity.Collections.LowLevel.Unsafe
{
    internal static class NamespaceHolder
    {
    }
}

namespace Unity.VisualScripting
{
    internal static class NamespaceHolder
    {
    }
}

namespace UnityEngine.AI
{
    internal static class NamespaceHolder
    {
    }
}

namespace UnityEngine.ParticleSystemJobs
{
    internal static class NamespaceHolder
    {
    }
}

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    internal static class NamespaceHolder
    {
    }
}
