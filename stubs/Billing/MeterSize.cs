// Stand-in for the Billing module's meter sizes (table METERSIZE) and the business objects whose
// properties are rate table node sources: an account service (its meter) and an account (its
// line item setup).
using System;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Billing
{
	/// <summary>The kind of asset of a service definition; a meter size belongs to one.</summary>
	public enum ServiceDefinitionAssetType
	{
		Invalid,
		Meter,
		SystemMeter,
		Register,
		Transmitter,
	}

	public interface IMeterSize : IComponent
	{
		double MeterSize { get; set; }
		ServiceDefinitionAssetType AssetType { set; }
		DateTime EffectiveDate { set; }
		DateTime ExpireDate { set; }
		Result Add();
	}

	public interface IMeterSizeCollection : IComponentCollection
	{
		Result LoadMeterSizes(ServiceDefinitionAssetType p_assetType);
	}

	public class MeterSize : BusinessComponent, IMeterSize
	{
		public MeterSize() : base("METERSIZE", "METERSIZEKEY") { }

		double IMeterSize.MeterSize
		{
			get { return GetDouble("METERSIZE"); }
			set { SetValue("METERSIZE", value); }
		}

		public ServiceDefinitionAssetType AssetType
		{
			get { return GetEnum<ServiceDefinitionAssetType>("ASSETTYPE"); }
			set { SetValue("ASSETTYPE", value); }
		}

		public DateTime EffectiveDate
		{
			get { return GetDate("EFFECTIVEDATE"); }
			set { SetValue("EFFECTIVEDATE", value); }
		}

		public DateTime ExpireDate
		{
			get { return GetDate("EXPIREDATE"); }
			set { SetValue("EXPIREDATE", value); }
		}
	}

	public class MeterSizeCollection : BusinessComponentCollection<MeterSize>, IMeterSizeCollection
	{
		public Result LoadMeterSizes(ServiceDefinitionAssetType p_assetType)
		{
			return LoadItems("ASSETTYPE = @p0", p_assetType);
		}
	}

	/// <summary>An account's service; its meter is the node source "Meter.Size".</summary>
	public class AccountService : Component
	{
		public MeterSize Meter
		{
			get { return new MeterSize(); }
		}
	}

	/// <summary>An account; its line item setup is the node source "LineItemSetup.Code".</summary>
	public class Account : Component
	{
		public LineItemSetup LineItemSetup
		{
			get { return new LineItemSetup(); }
		}
	}
}
