using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;

namespace Welririx.Resources.RateTable.Tests
{
	/// <summary>
	/// Does what a browser does with the site's pages: keeps the session cookie, and posts the
	/// form with its fields as shown (hidden, text, checked boxes, selected options; not disabled
	/// ones), a rule, a tree node and an argument, as the page's script does.
	/// </summary>
	public class Browser
	{
		private readonly HttpClient _client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { Timeout = TimeSpan.FromMinutes(3) };
		private readonly string _address;
		public string Html;
		public Uri Url;

		public Browser(Site p_site)
		{
			_address = p_site.Address;
		}

		/// <summary>A browser of the same session.</summary>
		public Browser(Browser p_opener)
		{
			_client = p_opener._client;
			_address = p_opener._address;
		}

		/// <summary>The modal window the page opened, loaded as its frame loads it; null when it opened none.</summary>
		public Browser Window
		{
			get
			{
				Match open = Regex.Match(Html, "Welririx\\.openWindow\\(\"([^\"]*)\"");
				return open.Success ? new Browser(this).Get(Regex.Unescape(open.Groups[1].Value)) : null;
			}
		}

		/// <summary>The applet whose window this page closes (its id); null when it closes none.</summary>
		public string ClosedWindow
		{
			get
			{
				Match close = Regex.Match(Html, "Welririx\\.closeWindow\\(\"([^\"]*)\"\\)");
				return close.Success ? close.Groups[1].Value : null;
			}
		}

		/// <summary>Closes this window as its opener does when the window asks to: the opener posts the closing.</summary>
		public Browser CloseWindow(Browser p_window)
		{
			return Post("__closed", null, p_window.ClosedWindow);
		}

		public Browser Get(string p_path)
		{
			return Take(_client.GetAsync(_address + p_path).Result);
		}

		/// <summary>
		/// Posts the rule; a field named by its id ("ebValue") takes the value, null leaves it out,
		/// and a name given again adds another value ("gdNodeInfo$sel", a grid's chosen rows).
		/// </summary>
		public Browser Post(string p_rule, string p_node = null, string p_args = null, params string[] p_fields)
		{
			Dictionary<string, string> form = Fields();
			form["__rule"] = p_rule;
			if (p_node != null)
				form["__node"] = p_node;
			form["__args"] = p_args ?? "";
			List<KeyValuePair<string, string>> fields = form.ToList();
			HashSet<string> given = new HashSet<string>();
			for (int i = 0; i < p_fields.Length; i += 2)
			{
				Match match = Regex.Match(Html, "name=\"((?:[^\"]*\\$)?" + Regex.Escape(p_fields[i]) + ")\"");
				string name = match.Success ? match.Groups[1].Value : p_fields[i];
				if (given.Add(name))
					fields.RemoveAll(f => f.Key == name);
				if (p_fields[i + 1] != null)
					fields.Add(new KeyValuePair<string, string>(name, p_fields[i + 1]));
			}
			string action = WebUtility.HtmlDecode(Regex.Match(Html, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value);
			return Take(_client.PostAsync(new Uri(Url, action), new FormUrlEncodedContent(fields)).Result);
		}

		private Browser Take(HttpResponseMessage p_response)
		{
			Html = p_response.Content.ReadAsStringAsync().Result;
			Url = p_response.RequestMessage.RequestUri;
			return this;
		}

		private Dictionary<string, string> Fields()
		{
			Dictionary<string, string> fields = new Dictionary<string, string>();
			foreach (Match input in Regex.Matches(Html, "<input[^>]*>"))
			{
				string name = Attribute(input.Value, "name"), type = Attribute(input.Value, "type") ?? "text";
				if (name == null || input.Value.Contains("disabled=") || ((type == "checkbox" || type == "radio") && !input.Value.Contains("checked=")))
					continue;
				fields[name] = WebUtility.HtmlDecode(Attribute(input.Value, "value") ?? (type == "checkbox" ? "on" : ""));
			}
			foreach (Match select in Regex.Matches(Html, "<select[^>]*>.*?</select>", RegexOptions.Singleline))
			{
				string tag = Regex.Match(select.Value, "<select[^>]*>").Value;
				MatchCollection options = Regex.Matches(select.Value, "<option[^>]*>");
				Match option = options.Cast<Match>().FirstOrDefault(o => o.Value.Contains("selected=")) ?? options.Cast<Match>().FirstOrDefault();
				if (!tag.Contains("disabled=") && option != null)
					fields[Attribute(tag, "name")] = WebUtility.HtmlDecode(Attribute(option.Value, "value"));
			}
			return fields;
		}

		private static string Attribute(string p_tag, string p_name)
		{
			Match match = Regex.Match(p_tag, "\\s" + p_name + "=\"([^\"]*)\"");
			return match.Success ? match.Groups[1].Value : null;
		}

		/// <summary>The text of the tree nodes, in page order.</summary>
		public List<string> Nodes
		{
			get { return Regex.Matches(Html, "class=\"w-node[^\"]*\"[^>]*>([^<]*)<").Cast<Match>().Select(m => WebUtility.HtmlDecode(m.Groups[1].Value)).ToList(); }
		}

		/// <summary>The node ids in the order of the tree, each with the ids of its ancestors before it ("Root/Category/..").</summary>
		public List<string> NodePaths
		{
			get
			{
				List<string> paths = new List<string>();
				Stack<string> open = new Stack<string>();
				foreach (Match tag in Regex.Matches(Regex.Match(Html, "class=\"w-tree\">(.*?)</div>", RegexOptions.Singleline).Groups[1].Value, "<li( data-node=\"([^\"]*)\")?>|</li>"))
				{
					if (tag.Value == "</li>")
						open.Pop();
					else
					{
						open.Push(tag.Groups[2].Value);
						if (tag.Groups[1].Success)
							paths.Add(string.Join("/", open.Reverse()));
					}
				}
				return paths;
			}
		}

		/// <summary>The texts of a grid's cells, row by row (edited cells and choice boxes left out).</summary>
		public List<string> Cells(string p_gridId)
		{
			string grid = Regex.Match(Html, "<table id=\"(?:[^\"]*_)?" + p_gridId + "\".*?</table>", RegexOptions.Singleline).Value;
			return Regex.Matches(grid, "<td>([^<]*)</td>").Cast<Match>().Select(m => WebUtility.HtmlDecode(m.Groups[1].Value)).ToList();
		}

		/// <summary>The value that chooses the row of a grid that shows the text.</summary>
		public string Row(string p_gridId, string p_text)
		{
			return Regex.Match(Html, "name=\"(?:[^\"]*\\$)?" + p_gridId + "\\$sel\" value=\"(\\d+)\"[^>]*/></td><td>" + Regex.Escape(WebUtility.HtmlEncode(p_text)) + "</td>").Groups[1].Value;
		}

		/// <summary>The input or select of the control with this id (its tag).</summary>
		public string Control(string p_id)
		{
			return Regex.Match(Html, "<(input|select)[^>]*id=\"(?:[^\"]*_)?" + p_id + "\"[^>]*>").Value;
		}

		/// <summary>The value shown by a text box.</summary>
		public string Value(string p_id)
		{
			return WebUtility.HtmlDecode(Attribute(Control(p_id), "value") ?? "");
		}
	}
}
