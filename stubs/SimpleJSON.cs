// Stand-in for SimpleJSON: the reading members the game calls, handed on to System.Text.Json.
using System.Collections;
using System.Text.Json;

namespace SimpleJSON
{
	public static class JSON
	{
		public static JSONNode Parse(string text)
		{
			return new JSONNode(JsonDocument.Parse(text).RootElement);
		}
	}

	public class JSONNode
	{
		protected JsonElement Element;

		public JSONNode(JsonElement element)
		{
			Element = element;
		}

		/// <summary>
		/// A missing key throws here; SimpleJSON gives an empty placeholder node instead.
		/// </summary>
		public JSONNode this[string key] => new JSONNode(Element.GetProperty(key));

		public JSONNode this[int index] => new JSONNode(Element[index]);

		public string Value => Element.ValueKind == JsonValueKind.String ? Element.GetString() : Element.GetRawText();

		public int AsInt => int.Parse(Value);

		public bool AsBool => bool.Parse(Value);

		public JSONArray AsArray => new JSONArray(Element);
	}

	public class JSONArray : JSONNode, IEnumerable
	{
		public JSONArray(JsonElement element) : base(element)
		{
		}

		public IEnumerator GetEnumerator()
		{
			foreach (JsonElement item in Element.EnumerateArray())
			{
				yield return new JSONNode(item);
			}
		}
	}
}
