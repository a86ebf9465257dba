// Stand-ins for the namespaces VVVV.PluginInterfaces.V1 and VVVV.Core.Logging, which the node names in
// its using lines but takes nothing from. A namespace exists in an assembly only through a type, so
// each holds one empty internal class that the node cannot see.
namespace VVVV.PluginInterfaces.V1
{
	static class Namespace {}
}

namespace VVVV.Core.Logging
{
	static class Namespace {}
}
