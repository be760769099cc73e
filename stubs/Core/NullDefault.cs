// Stand-in for the platform's NullDefault: the values that stand for "no value".
using System;

namespace Welririx.Core.Business
{
	/// <summary>The default values that callers compare with to mean "not set".</summary>
	public class NullDefault
	{
		protected NullDefault() { }

		public static readonly string StringDefault = "";
		public static readonly int IntDefault = 0;
		public static readonly bool BoolDefault = false;
		public static readonly double DoubleDefault = 0;
		public static readonly DateTime DateTimeDefault = DateTime.MinValue;
	}
}
