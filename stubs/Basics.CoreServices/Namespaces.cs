// Namespaces of the core engine and of the host program's data access that the business code imports
// without calling anything in them; each holds only this marker so that the imports resolve.
namespace Basics.Resources
{
    public static class NamespaceMarker { }
}

namespace Basics.Core.Language
{
    public static class NamespaceMarker { }
}

namespace Basics.DataAccess
{
    public static class NamespaceMarker { }
}

namespace Basics.DataAccess.DTO
{
    public static class NamespaceMarker { }
}
