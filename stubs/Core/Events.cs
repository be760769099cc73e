// Stand-in for the platform's events and event handlers (formulas are event handlers of an event
// of a business object), over the tables WELRIRIXEVENT and EVENTHANDLER.
using System.Collections;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.Core
{
	public interface IWelririxEvent : IComponent
	{
		string ProductFamilyName { set; }
		string BusinessObjectName { set; }
		string Name { set; }
		int EventKey { get; }
		IEnumerable AssociatedEvents { get; }
		Result Load();
	}

	public interface IEventHandler : IComponent
	{
		int HandlerKey { get; set; }
		string HandlerDisplayName { get; set; }
		Result LoadByKey();
		Result Delete();
		Result Clear();
		Result BeginTransaction();
		Result CommitTransaction();
		Result RollBackTransaction();
	}

	public interface IEventHandlerCollection : IComponentCollection
	{
		Result Load(DBOperativeCollection p_operatives);
	}

	/// <summary>An event of a business object, found by family, business object and event name.</summary>
	public class WelririxEvent : BusinessComponent, IWelririxEvent
	{
		public WelririxEvent() : base("WELRIRIXEVENT", "EVENTKEY") { }

		public string ProductFamilyName
		{
			set { SetValue("PRODUCTFAMILYNAME", value); }
		}

		public string BusinessObjectName
		{
			set { SetValue("BUSINESSOBJECTNAME", value); }
		}

		public string Name
		{
			set { SetValue("NAME", value); }
		}

		public int EventKey
		{
			get { return Key; }
		}

		/// <summary>The handlers of this event.</summary>
		public IEnumerable AssociatedEvents
		{
			get
			{
				return Related("AssociatedEvents", () =>
				{
					EventHandlerCollection handlers = new EventHandlerCollection();
					DBOperativeCollection operatives = new DBOperativeCollection();
					operatives.Add(new IDOperativeByCommonID("Core", "EventHandler.Event.EventKey", ComparisonOperator.EqualTo, EventKey));
					handlers.Load(operatives);
					return handlers;
				});
			}
		}

		public Result Load()
		{
			return LoadRow("PRODUCTFAMILYNAME = @p0 AND BUSINESSOBJECTNAME = @p1 AND NAME = @p2",
				GetValue("PRODUCTFAMILYNAME"), GetValue("BUSINESSOBJECTNAME"), GetValue("NAME"));
		}
	}

	/// <summary>A handler of an event, such as a formula.</summary>
	public class EventHandler : BusinessComponent, IEventHandler
	{
		public EventHandler() : base("EVENTHANDLER", "HANDLERKEY") { }

		public int HandlerKey
		{
			get { return Key; }
			set { Key = value; }
		}

		public string HandlerDisplayName
		{
			get { return GetString("HANDLERDISPLAYNAME"); }
			set { SetValue("HANDLERDISPLAYNAME", value); }
		}

		/// <summary>The event the handler handles.</summary>
		public int EventKey
		{
			get { return GetInt("EVENTKEY"); }
			set { SetValue("EVENTKEY", value); }
		}

		/// <summary>The handler's code: the formula's text.</summary>
		public string HandlerText
		{
			get { return GetString("HANDLERTEXT"); }
			set { SetValue("HANDLERTEXT", value); }
		}
	}

	public class EventHandlerCollection : BusinessComponentCollection<EventHandler>, IEventHandlerCollection
	{
	}
}
