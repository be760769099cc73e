// Part of the platform stand-in: the platform's namespaces that the rate table files import but
// take no type from. An empty namespace is not seen across assemblies, so src/RateTable.csproj
// compiles this file itself.
namespace Welririx.Content.File { }
namespace Welririx.Core.Data.Paging { }
namespace Welririx.Core.Exceptions { }
namespace Welririx.Core.Localization { }
namespace Welririx.Core.Search { }
namespace Welririx.Core.Security { }
namespace Welririx.Core.ServerControls { }
namespace Welririx.Core.Utility { }
namespace Welririx.Data { }
namespace Welririx.Editor { }
namespace Welririx.ModuleUtil { }
namespace Welririx.Resources.Workflow { }
namespace Welririx.Search { }
namespace Welririx.UI { }
namespace Welririx.UI.Utility { }
namespace Welririx.UI.Web.Configuration { }
namespace Welririx.UI.Web.Controls.Metadata { }
namespace Welririx.UI.Web.Controls.WebParts { }
namespace Welririx.UI.Web.Models { }
namespace Welririx.Utilities.Strings { }
