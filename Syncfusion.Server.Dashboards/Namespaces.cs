// Namespaces that the web app's files import and from which they use nothing.
namespace Syncfusion.Server.ActiveDirectory.Base
{
}

namespace Syncfusion.Server.Dashboards.Managers
{
}
