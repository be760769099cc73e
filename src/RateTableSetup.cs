using System;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Resources.RateTable
{
	/// <summary>A rate table of a rate code from an effective date on (table RATETABLESETUP).</summary>
	public class RateTableSetup : BusinessComponent, IRateTableSetup
	{
		public RateTableSetup() : base("RATETABLESETUP", "RATETABLESETUPKEY") { }

		public int RateTableSetupKey
		{
			get { return Key; }
			set { Key = value; }
		}

		public IRateCode RateCode
		{
			get { return Navigation<RateCode>("RATECODEKEY"); }
		}

		public DateTime EffectiveDate
		{
			get { return GetDate("EFFECTIVEDATE"); }
			set { SetValue("EFFECTIVEDATE", value); }
		}

		public DateTime NewEffectiveDate
		{
			get { return GetDate("NEWEFFECTIVEDATE"); }
			set { SetValue("NEWEFFECTIVEDATE", value); }
		}

		public decimal PercentIncrease
		{
			get { return GetDecimal("PERCENTINCREASE"); }
			set { SetValue("PERCENTINCREASE", value); }
		}

		public int DecimalPlaces
		{
			get { return GetInt("DECIMALPLACES"); }
			set { SetValue("DECIMALPLACES", value); }
		}

		public bool IsProrated
		{
			get { return GetBool("ISPRORATED"); }
			set { SetValue("ISPRORATED", value); }
		}

		public UseForProrating UseForProrating
		{
			get { return GetEnum<UseForProrating>("USEFORPRORATING"); }
			set { SetValue("USEFORPRORATING", value); }
		}

		public int CycleDays
		{
			get { return GetInt("CYCLEDAYS"); }
			set { SetValue("CYCLEDAYS", value); }
		}

		public int FinalCycleDays
		{
			get { return GetInt("FINALCYCLEDAYS"); }
			set { SetValue("FINALCYCLEDAYS", value); }
		}

		/// <summary>Whether the formula applies after the other charges (chkFormulaLast).</summary>
		public bool FormulaLast
		{
			get { return GetBool("FORMULALAST"); }
			set { SetValue("FORMULALAST", value); }
		}

		public decimal MinimumCharge
		{
			get { return GetDecimal("MINIMUMCHARGE"); }
			set { SetValue("MINIMUMCHARGE", value); }
		}

		public decimal MaximumCharge
		{
			get { return GetDecimal("MAXIMUMCHARGE"); }
			set { SetValue("MAXIMUMCHARGE", value); }
		}

		/// <summary>Whether the miscellaneous charge applies (cbOverAge).</summary>
		public bool UseOverage
		{
			get { return GetBool("USEOVERAGE"); }
			set { SetValue("USEOVERAGE", value); }
		}

		/// <summary>The final formula of the table; key 1 or less is none.</summary>
		public IEventHandler Formula
		{
			get { return Navigation<Welririx.Core.EventHandler>("FORMULAKEY"); }
		}

		/// <summary>Every detail of the table, of every branch.</summary>
		public IRateTableDetailCollection RateTableDetails
		{
			get
			{
				return Related("RateTableDetails", () =>
				{
					RateTableDetailCollection details = new RateTableDetailCollection();
					details.RateTableSetup = Key;
					details.Load();
					return details;
				});
			}
		}

		/// <summary>
		/// Adds a copy of this table for the same rate code from NewEffectiveDate on, with a copy of
		/// its whole detail tree. A PercentIncrease other than 0 raises the copied rates by that
		/// percentage, rounded to DecimalPlaces.
		/// </summary>
		public Result CloneRateTable(string p_defaultNodeName)
		{
			return InTransaction(() =>
			{
				RateTableSetup clone = new RateTableSetup();
				clone.CopyValuesFrom(this);
				clone.EffectiveDate = NewEffectiveDate;
				Result result = clone.Add();
				RateTableDetailCollection details = new RateTableDetailCollection();
				if (result.IsSuccess)
					result += details.LoadParentRateTableDetails(Key, 1);
				foreach (RateTableDetail detail in details)
				{
					if (result.IsSuccess)
						result += detail.CloneTree(clone.Key, 1, NullDefault.DateTimeDefault, PercentIncrease, DecimalPlaces);
				}
				return result;
			});
		}
	}

	public class RateTableSetupCollection : BusinessComponentCollection<RateTableSetup>, IRateTableSetupCollection
	{
		public int RateCode
		{
			set { SetValue("RATECODEKEY", value); }
		}

		protected override string OrderBy
		{
			get { return "EFFECTIVEDATE, RATETABLESETUPKEY"; }
		}

		/// <summary>Whether a table of the rate code other than the keyed one starts on the date.</summary>
		public Result ValidateRateTableSetupEffectiveDate(int p_rateTableSetupKey, int p_rateCodeKey, DateTime p_effectiveDate, ref bool p_alreadyExists)
		{
			return Exists("SELECT 1 FROM RATETABLESETUP WHERE RATECODEKEY = @p0 AND RATETABLESETUPKEY <> @p1 AND date(EFFECTIVEDATE) = date(@p2)",
				ref p_alreadyExists, p_rateCodeKey, p_rateTableSetupKey, p_effectiveDate);
		}
	}
}
