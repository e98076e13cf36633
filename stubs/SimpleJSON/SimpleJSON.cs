// Stand-in for the SimpleJSON parser (JSON.Parse, JSONNode), over System.Text.Json.Nodes. A node
// indexes by key or position; a missing key or position gives a node that equals null and converts
// to a null string and to 0. A node compares with a string by its text value.
using System.Globalization;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
	public static class JSON
	{
		public static JSONNode Parse(string pText)
		{
			return new JSONNode(JsonNode.Parse(pText));
		}
	}

	public class JSONNode
	{
		private readonly JsonNode mNode;

		internal JSONNode(JsonNode pNode)
		{
			mNode = pNode;
		}

		public JSONNode this[string pKey]
		{
			get { return new JSONNode(mNode is JsonObject lObj && lObj.TryGetPropertyValue(pKey, out JsonNode lValue) ? lValue : null); }
		}

		public JSONNode this[int pIndex]
		{
			get
			{
				if (mNode is JsonArray lArray && pIndex >= 0 && pIndex < lArray.Count)
				{
					return new JSONNode(lArray[pIndex]);
				}
				if (mNode is JsonObject lObj && pIndex >= 0 && pIndex < lObj.Count)
				{
					return new JSONNode(lObj[pIndex]);
				}
				return new JSONNode(null);
			}
		}

		/// The text of a string, number or boolean; null for a missing node or an object or array.
		private string value()
		{
			if (mNode is JsonValue lValue)
			{
				return lValue.TryGetValue(out string lText) ? lText : lValue.ToJsonString();
			}
			return null;
		}

		public static implicit operator string(JSONNode pNode)
		{
			return pNode?.value();
		}

		public static implicit operator int(JSONNode pNode)
		{
			return double.TryParse(pNode?.value(), NumberStyles.Float, CultureInfo.InvariantCulture, out double lNumber) ? (int)lNumber : 0;
		}

		public static bool operator ==(JSONNode pA, object pB)
		{
			bool lANull = ReferenceEquals(pA, null) || pA.mNode == null;
			bool lBNull = pB == null || (pB is JSONNode lNode && lNode.mNode == null);
			if (lANull || lBNull)
			{
				return lANull && lBNull;
			}
			return pA.Equals(pB);
		}

		public static bool operator !=(JSONNode pA, object pB)
		{
			return !(pA == pB);
		}

		public override bool Equals(object pOther)
		{
			if (pOther is string lText)
			{
				return mNode is JsonValue && value() == lText;
			}
			return pOther is JSONNode lNode && ReferenceEquals(mNode, lNode.mNode);
		}

		public override int GetHashCode()
		{
			return mNode == null ? 0 : mNode.GetHashCode();
		}

		public override string ToString()
		{
			return mNode == null ? "" : mNode.ToJsonString();
		}
	}
}
