// Stand-in for the platform's Result: the outcome of an operation as a list of messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welririx.Core
{
	/// <summary>Severity of a result message; Error and above make a result fail.</summary>
	public enum ResultSeverity
	{
		Warning,
		Error,
		Severe,
		FatalError,
		Critical,
	}

	/// <summary>
	/// The outcome of an operation: the messages it gathered (sender, code, severity, text,
	/// exception) and whether a load found no data. Results are merged with +.
	/// </summary>
	public class Result
	{
		internal class Message
		{
			public object Sender;
			public long Code;
			public ResultSeverity Severity;
			public string Text;
			public Exception Exception;
		}

		internal readonly List<Message> Messages = new List<Message>();

		private Result() { }

		public Result(object p_sender, long p_code, ResultSeverity p_severity, string p_message)
			: this(p_sender, p_code, p_severity, p_message, null) { }

		public Result(long p_code, ResultSeverity p_severity, string p_message)
			: this(null, p_code, p_severity, p_message, null) { }

		public Result(object p_sender, long p_code, ResultSeverity p_severity, string p_message, Exception p_exception)
		{
			Messages.Add(new Message { Sender = p_sender, Code = p_code, Severity = p_severity, Text = p_message, Exception = p_exception });
		}

		/// <summary>A new, empty, successful result.</summary>
		public static Result Success
		{
			get { return new Result(); }
		}

		/// <summary>A successful result of a load that found no row.</summary>
		internal static Result NoDataFound
		{
			get { return new Result { IsNoDataFound = true }; }
		}

		public bool IsSuccess
		{
			get { return !Messages.Any(m => m.Severity >= ResultSeverity.Error); }
		}

		public bool IsNoDataFound { get; private set; }

		/// <summary>The code of the first message, or 0 when there is none.</summary>
		public long Code
		{
			get { return Messages.Count > 0 ? Messages[0].Code : 0; }
		}

		public bool HasCode(long p_code)
		{
			return Messages.Any(m => m.Code == p_code);
		}

		/// <summary>Throws when the result failed.</summary>
		public void Assert()
		{
			if (!IsSuccess)
			{
				throw new InvalidOperationException(ToString(), Messages.Select(m => m.Exception).FirstOrDefault(e => e != null));
			}
		}

		public static Result operator +(Result p_left, Result p_right)
		{
			Result result = new Result();
			foreach (Result part in new[] { p_left, p_right })
			{
				if (part != null)
				{
					result.Messages.AddRange(part.Messages);
					result.IsNoDataFound |= part.IsNoDataFound;
				}
			}
			return result;
		}

		public override string ToString()
		{
			return string.Join(Environment.NewLine, Messages.Select(m => m.Severity + " " + m.Code + ": " + m.Text
				+ (m.Exception != null ? " (" + m.Exception.Message + ")" : "")));
		}
	}
}
