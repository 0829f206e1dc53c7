// Stand-in of the OASA servers (telematics.oasa.gr/api and www.oasa.gr) on this machine. The app
// reaches it as its HTTP proxy; every answer is computed from oasa.json and the clock.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

public static class OasaServer
{
	static readonly JsonObject data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "oasa.json"))).AsObject();

	public static void Main(string[] args) => Create(int.Parse(args[0])).Run();

	public static WebApplication Create(int port)
	{
		var builder = WebApplication.CreateSlimBuilder();
		builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
		builder.Logging.ClearProviders();
		var app = builder.Build();
		app.Run(Answer);
		return app;
	}

	static Task Answer(HttpContext context)
	{
		var request = context.Request;
		Console.WriteLine($"oasa: {request.Host}{request.Path}{request.QueryString}");
		string answer = null;
		if (request.Host.Host == "telematics.oasa.gr" && request.Path == "/api/")
		{
			answer = Api(request.Query["act"], request.Query["p1"], request.Query["p2"], request.Query["p3"]);
			context.Response.ContentType = "application/json; charset=utf-8";
		}
		else if (request.Host.Host == "www.oasa.gr")
		{
			answer = request.Path == "/newscat.php" && request.Query["id"] == "anak" ? NewsList()
				: request.Path == "/news.php" && int.TryParse(request.Query["id"], out int id) && id >= 1 && id <= News.Count() ? Article(id) : null;
			context.Response.ContentType = "text/html; charset=utf-8";
		}
		if (answer == null)
		{
			context.Response.StatusCode = 404;
			return Task.CompletedTask;
		}
		return context.Response.WriteAsync(answer);
	}

	static IEnumerable<JsonNode> Lines => data["lines"].AsArray();
	static IEnumerable<JsonNode> Routes => Lines.SelectMany(l => l["routes"].AsArray());
	static IEnumerable<JsonNode> News => data["news"].AsArray();
	static JsonNode LineOf(JsonNode route) => Lines.First(l => l["routes"].AsArray().Contains(route));
	static string S(JsonNode node, string name) => (string)node[name];

	// The API's answer as JSON; "null" where it has nothing, null for an unknown call.
	static string Api(string act, string p1, string p2, string p3)
	{
		object result;
		switch (act)
		{
			case "webGetLinesWithMLInfo":
				result = Lines.Select(l => new { ml_code = S(l, "ml_code"), sdc_code = S(l["days"][0], "sdc_code"), line_code = S(l, "line_code"), line_id = S(l, "line_id"), line_descr = S(l, "line_descr"), line_descr_eng = S(l, "line_descr_eng") });
				break;
			case "getRoutesForLine":
				result = Lines.FirstOrDefault(l => S(l, "line_code") == p1)?["routes"].AsArray()
					.Select(r => new { route_code = S(r, "route_code"), route_descr = S(r, "route_descr"), route_descr_eng = S(r, "route_descr_eng"), route_type = S(r, "route_type") });
				break;
			case "webGetStops":
				result = Routes.FirstOrDefault(r => S(r, "route_code") == p1)?["stops"].AsArray().Select((code, i) =>
				{
					var stop = data["stops"][(string)code];
					return new { StopCode = (string)code, StopDescr = (string)stop[0], StopDescrEng = (string)stop[1], StopLat = (string)stop[2], StopLng = (string)stop[3], RouteStopOrder = (i + 1).ToString() };
				});
				break;
			case "webRoutesForStop":
				result = Routes.Where(r => StopIndex(r, p1) >= 0).Select(r =>
				{
					var line = LineOf(r);
					return new { RouteCode = S(r, "route_code"), LineCode = S(line, "line_code"), RouteDescr = S(r, "route_descr"), RouteDescrEng = S(r, "route_descr_eng"), RouteType = S(r, "route_type"), LineID = S(line, "line_id"), LineDescr = S(line, "line_descr"), LineDescrEng = S(line, "line_descr_eng"), MasterLineCode = S(line, "ml_code") };
				});
				break;
			case "getStopArrivals":
				result = Arrivals(p1).ToList().NullIfEmpty();
				break;
			case "getScheduleDaysMasterline":
				result = Lines.FirstOrDefault(l => S(l, "line_code") == p1)?["days"].AsArray()
					.Select(d => new { sdc_code = S(d, "sdc_code"), sdc_descr = S(d, "sdc_descr"), sdc_descr_eng = S(d, "sdc_descr_eng") });
				break;
			case "getSchedLines":
				var day = Lines.FirstOrDefault(l => S(l, "ml_code") == p1 && S(l, "line_code") == p3)?["days"].AsArray().FirstOrDefault(d => S(d, "sdc_code") == p2);
				result = day == null ? null : new
				{
					go = Times(day["go"]).Select(t => new { sde_start1 = t }),
					come = Times(day["come"]).Select(t => new { sde_start2 = t })
				};
				break;
			default:
				return null;
		}
		return JsonSerializer.Serialize(result);
	}

	static List<T> NullIfEmpty<T>(this List<T> list) => list.Count == 0 ? null : list;

	static int StopIndex(JsonNode route, string stopCode) => route["stops"].AsArray().Select(s => (string)s).ToList().IndexOf(stopCode);

	// Vehicles leave the start of a route with "every" minutes between them and take 3 minutes
	// from stop to stop; the next two of each such route are given in minutes from now.
	static IEnumerable<object> Arrivals(string stopCode)
	{
		var now = DateTime.Now.TimeOfDay;
		foreach (var route in Routes.Where(r => r["every"] != null && StopIndex(r, stopCode) >= 0))
		{
			int every = (int)route["every"];
			int sinceStart = (int)now.TotalMinutes - 3 * StopIndex(route, stopCode);
			int next = ((every - sinceStart % every) % every + every) % every;
			for (int i = 0; i < 2; i++)
				yield return new { route_code = S(route, "route_code"), veh_code = (sinceStart / every + 1 - i).ToString(), btime2 = (next + i * every).ToString() };
		}
	}

	// [first, last, minutes between] to the departures of a day, as the API writes them.
	static IEnumerable<string> Times(JsonNode span)
	{
		var first = TimeSpan.Parse((string)span[0]);
		var last = TimeSpan.Parse((string)span[1]);
		for (var t = first; t <= last; t += TimeSpan.FromMinutes((int)span[2]))
			yield return "1900-01-01 " + t.ToString(@"hh\:mm\:ss");
	}

	static string Page(string content) => $"<html><body><div id=\"maincol1\"><div id=\"mboxcontent\">{content}</div></div></body></html>";

	// An item without text is listed without a link.
	static string NewsList() => Page("<ul>" + string.Concat(News.Select((n, i) => n["text"] == null ? $"<li>{WebUtility.HtmlEncode(S(n, "title"))}</li>"
		: $"<li><a href=\"news.php?id={i + 1}\">{WebUtility.HtmlEncode(S(n, "title"))}</a></li>")) + "</ul>");

	static string Article(int id)
	{
		var news = News.ElementAt(id - 1);
		return Page($"<h2>{WebUtility.HtmlEncode(S(news, "title"))}</h2>" + string.Concat(news["text"].AsArray().Select(p => $"<p>{WebUtility.HtmlEncode((string)p)}</p>")));
	}
}
