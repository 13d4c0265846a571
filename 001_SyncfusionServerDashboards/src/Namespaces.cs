// Namespaces that the account files import and from which they use nothing yet; the issues that
// bring in the other controllers fill them.
namespace Syncfusion.Server.ActiveDirectory.Base
{
}

namespace Syncfusion.Server.Base.Collaboration
{
}

namespace Syncfusion.Server.Base.Notification
{
}

namespace Syncfusion.Server.Dashboards.Managers
{
}
