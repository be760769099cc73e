namespace Welririx.Resources.RateTable
{
	/// <summary>
	/// The type of a rate code: the root of the tree it sits under. The name is the first part of
	/// a tree node id ("&lt;CodeType&gt;_&lt;Group&gt;_&lt;Key&gt;"), so no name holds a '_'.
	/// </summary>
	public enum RateCodeType
	{
		None,
		ServiceBasedCharge,
		OneOffCharge,
		BuildingPermit,
		CodeEnforcement,
		License,
		Planning,
		Project,
		TradeLicense,
		Use,
		CUSTOMERGRID,
	}

	/// <summary>How a rate table detail rates: one value, a base rate or steps of a measure.</summary>
	public enum RateTableRateType
	{
		InvalidType,
		None,
		SingleValue,
		Simple,
		MISC,
		Boost,
		AREA,
		CAPACITY,
		CONSUMPTION,
		PERCENTAGE,
		FREQUENCY,
		DayofWeek,
		Window,
		CampBay,
	}

	/// <summary>The basis of prorating.</summary>
	public enum UseForProrating
	{
		None,
		CycleDays,
	}
}
