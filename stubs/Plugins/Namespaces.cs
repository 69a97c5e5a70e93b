// Stand-in for the RSG promise library and the Proyecto26 RestClient: the scripts only import their namespaces.
namespace RSG { internal static class Placeholder { } }

namespace Proyecto26 { internal static class Placeholder { } }
