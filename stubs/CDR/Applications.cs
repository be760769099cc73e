// Stand-in for the CDR modules' applications, whose types are rate table node sources
// ("PermitType.Code", …): each application and the component its source property reaches.
using Welririx.Core.Business;

namespace Welririx.CDR.Building
{
	public class BuildingApplication : Component
	{
		public PermitType PermitType
		{
			get { return new PermitType(); }
		}
	}

	public class PermitType : Component
	{
		public string Code { get; set; }
	}
}

namespace Welririx.CDR.CodeEnforcement
{
	public class Case : Component
	{
		public CaseType CaseType
		{
			get { return new CaseType(); }
		}
	}

	public class CaseType : Component
	{
		public string Code { get; set; }
	}
}

namespace Welririx.CDR.BusinessLicense
{
	public class LicenseApplication : Component
	{
		public LicenseType LicenseType
		{
			get { return new LicenseType(); }
		}
	}

	public class LicenseType : Component
	{
		public string Code { get; set; }
	}
}

namespace Welririx.CDR.Planning
{
	public class PlanningApplication : Component
	{
		public PlanningType PlanningType
		{
			get { return new PlanningType(); }
		}
	}

	public class PlanningType : Component
	{
		public string Code { get; set; }
	}
}

namespace Welririx.CDR.Project
{
	public class ProjectApplication : Component
	{
		public ProjectType ProjectType
		{
			get { return new ProjectType(); }
		}
	}

	public class ProjectType : Component
	{
		public string Code { get; set; }
	}
}

namespace Welririx.CDR.TradeLicense
{
	public class TradeLicense : Component
	{
		public TradeWaste TradeWaste
		{
			get { return new TradeWaste(); }
		}
	}

	public class TradeWaste : Component
	{
		public string Volume { get; set; }
	}
}

namespace Welririx.CDR.Use
{
	public class UseApplication : Component
	{
		public UseType UseType
		{
			get { return new UseType(); }
		}
	}

	public class UseType : Component
	{
		public string Code { get; set; }
	}
}
