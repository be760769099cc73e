// Stand-in for the platform's Converter: lenient casts of control and database values.
using System;
using System.Globalization;

namespace Welririx.Core
{
	/// <summary>Casts values that come from controls and the database; what cannot be cast gives the default.</summary>
	public static class Converter
	{
		public static string CastToString(object p_value)
		{
			return p_value == null || p_value is DBNull ? "" : Convert.ToString(p_value, CultureInfo.CurrentCulture);
		}

		public static int CastToInt(object p_value)
		{
			return (int)CastToLong(p_value);
		}

		public static long CastToLong(object p_value)
		{
			try
			{
				if (p_value is Enum)
					return Convert.ToInt64(p_value);
				string text = p_value as string;
				return text != null ? long.Parse(text.Trim(), CultureInfo.CurrentCulture) : Convert.ToInt64(p_value, CultureInfo.CurrentCulture);
			}
			catch (Exception)
			{
				return 0;
			}
		}

		public static double CastToDouble(object p_value)
		{
			try
			{
				string text = p_value as string;
				return text != null ? double.Parse(text.Trim(), CultureInfo.CurrentCulture) : Convert.ToDouble(p_value, CultureInfo.CurrentCulture);
			}
			catch (Exception)
			{
				return 0;
			}
		}
	}
}
