// Stand-in for SimpleJson (NuGet does not serve it): the same calls, handing the JSON work on to
// Newtonsoft.Json. Objects read back as JsonObject, arrays as JsonArray.
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJson
{
	public class JsonObject : Dictionary<string, object>
	{
	}

	public class JsonArray : List<object>
	{
	}

	public static class SimpleJson
	{
		public static string SerializeObject(object json)
		{
			return JsonConvert.SerializeObject(json);
		}

		public static object DeserializeObject(string json)
		{
			return Convert(JToken.Parse(json));
		}

		private static object Convert(JToken token)
		{
			if (token is JObject)
			{
				JsonObject o = new JsonObject();
				foreach (JProperty p in ((JObject)token).Properties())
				{
					o[p.Name] = Convert(p.Value);
				}
				return o;
			}
			if (token is JArray)
			{
				JsonArray a = new JsonArray();
				foreach (JToken item in (JArray)token)
				{
					a.Add(Convert(item));
				}
				return a;
			}
			return ((JValue)token).Value;
		}
	}
}
