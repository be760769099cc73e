// Stand-in for the platform's query operatives: conditions on "Entity.Property" paths that a
// collection turns into a parameterised WHERE clause.
using System.Collections.Generic;
using System.Linq;

namespace Welririx.Core.Data
{
	public enum ComparisonOperator
	{
		EqualTo,
		Like,
	}

	/// <summary>One condition: the value compared with the column of the path's last segment.</summary>
	public class IDOperativeByCommonID
	{
		/// <summary>The collection of the path's entity: "Welririx.&lt;family&gt;.&lt;Entity&gt;Collection".</summary>
		internal readonly string CollectionMoniker;
		internal readonly string Column;
		internal readonly ComparisonOperator Operator;
		internal readonly object Value;

		public IDOperativeByCommonID(string p_productFamily, string p_commonId, ComparisonOperator p_operator, object p_value)
		{
			CollectionMoniker = "Welririx." + p_productFamily + "." + p_commonId.Split('.')[0] + "Collection";
			Column = p_commonId.Substring(p_commonId.LastIndexOf('.') + 1).ToUpperInvariant();
			Operator = p_operator;
			Value = p_value;
		}
	}

	public class DBOperativeCollection
	{
		private readonly List<IDOperativeByCommonID> _operatives = new List<IDOperativeByCommonID>();

		public void Add(IDOperativeByCommonID p_operative)
		{
			_operatives.Add(p_operative);
		}

		/// <summary>The collection the conditions are on; null when there are none.</summary>
		internal string CollectionMoniker
		{
			get { return _operatives.Select(o => o.CollectionMoniker).FirstOrDefault(); }
		}

		/// <summary>
		/// The conditions joined by AND, each value a parameter added to p_values. Like matches
		/// without regard to case and, where the value holds no '%', anywhere in the column.
		/// </summary>
		internal string ToWhere(List<object> p_values)
		{
			return string.Join(" AND ", _operatives.Select(o =>
			{
				object value = o.Value;
				if (o.Operator == ComparisonOperator.Like && !Converter.CastToString(value).Contains("%"))
					value = "%" + value + "%";
				p_values.Add(value);
				return o.Column + (o.Operator == ComparisonOperator.Like ? " LIKE @p" : " = @p") + (p_values.Count - 1);
			}));
		}
	}

	/// <summary>Reads values of database rows.</summary>
	public interface IDataProvider
	{
		int GetInt(object p_value);
	}

	internal class DataProvider : IDataProvider
	{
		public int GetInt(object p_value)
		{
			return Converter.CastToInt(p_value);
		}
	}
}
