// Stand-in for the Firebase Realtime Database (namespace Firebase.Database), a cloud server, so a plain
// one on this machine: the tree is kept in firebase_database.json under Application.persistentDataPath.
// Every call is done before it returns its task; ContinueWith callbacks run on the thread pool, as the
// SDK's run off the main thread.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Database
{
	/// <summary>
	/// Keeps the tree in memory, loaded on first use or when the save folder changes, and rewrites
	/// the whole file on each write; unlike the SDK, keys with characters it rejects are not
	/// checked.
	/// </summary>
	public class FirebaseDatabase
	{
		public static FirebaseDatabase DefaultInstance { get; } = new FirebaseDatabase();

		private JsonObject mRoot;
		private string mRootPath;

		private static string filePath
		{
			get { return Path.Combine(Application.persistentDataPath, "firebase_database.json"); }
		}

		public DatabaseReference GetReference(string pPath)
		{
			return new DatabaseReference(this, pPath.Trim('/'));
		}

		private JsonObject root()
		{
			if (mRoot == null || mRootPath != filePath)
			{
				mRootPath = filePath;
				mRoot = File.Exists(filePath) ? JsonNode.Parse(File.ReadAllText(filePath)) as JsonObject : null;
				mRoot = mRoot ?? new JsonObject();
			}
			return mRoot;
		}

		/// The node at the path; with pCreate, the missing objects on the way are made.
		private JsonNode find(string pPath, bool pCreate)
		{
			JsonNode lNode = root();
			foreach (string lKey in pPath.Split('/', System.StringSplitOptions.RemoveEmptyEntries))
			{
				JsonObject lObj = lNode as JsonObject;
				if (lObj == null)
				{
					return null;
				}
				if (!lObj.TryGetPropertyValue(lKey, out JsonNode lChild) || !(lChild is JsonObject) && pCreate)
				{
					if (!pCreate)
					{
						return null;
					}
					lChild = new JsonObject();
					lObj[lKey] = lChild;
				}
				lNode = lChild;
			}
			return lNode;
		}

		internal object read(string pPath)
		{
			lock (this)
			{
				return toValue(find(pPath, false));
			}
		}

		internal void write(string pPath, object pValue)
		{
			lock (this)
			{
				int lSlash = pPath.LastIndexOf('/');
				JsonObject lParent = (JsonObject)find(lSlash < 0 ? "" : pPath.Substring(0, lSlash), true);
				string lKey = pPath.Substring(lSlash + 1);
				if (pValue == null)
				{
					// Removing a last child leaves an empty object that reads back as an empty
					// dictionary; the real database drops empty nodes, so there such a read gives
					// null.
					lParent.Remove(lKey);
				}
				else
				{
					lParent[lKey] = JsonSerializer.SerializeToNode(pValue);
				}
				Directory.CreateDirectory(Path.GetDirectoryName(filePath));
				File.WriteAllText(filePath, root().ToJsonString());
			}
		}

		private static object toValue(JsonNode pNode)
		{
			switch (pNode?.GetValueKind())
			{
				case JsonValueKind.String: return pNode.GetValue<string>();
				case JsonValueKind.Number: return pNode.AsValue().TryGetValue(out long lLong) ? lLong : pNode.GetValue<double>();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				case JsonValueKind.Object:
					Dictionary<string, object> lDict = new Dictionary<string, object>();
					foreach (KeyValuePair<string, JsonNode> lPair in pNode.AsObject())
					{
						lDict[lPair.Key] = toValue(lPair.Value);
					}
					return lDict;
				case JsonValueKind.Array:
					List<object> lList = new List<object>();
					foreach (JsonNode lItem in pNode.AsArray())
					{
						lList.Add(toValue(lItem));
					}
					return lList;
				default: return null;
			}
		}
	}

	public class DatabaseReference
	{
		private readonly FirebaseDatabase mDatabase;
		private readonly string mPath;

		internal DatabaseReference(FirebaseDatabase pDatabase, string pPath)
		{
			mDatabase = pDatabase;
			mPath = pPath;
		}

		public DatabaseReference Child(string pPath)
		{
			return new DatabaseReference(mDatabase, mPath.Length == 0 ? pPath : mPath + "/" + pPath);
		}

		public Task<DataSnapshot> GetValueAsync()
		{
			return Task.FromResult(new DataSnapshot(mDatabase.read(mPath)));
		}

		public Task SetValueAsync(object pValue)
		{
			mDatabase.write(mPath, pValue);
			return Task.CompletedTask;
		}

		public Task RemoveValueAsync()
		{
			mDatabase.write(mPath, null);
			return Task.CompletedTask;
		}
	}

	public class DataSnapshot
	{
		/// A string, long, double, bool, Dictionary<string, object> or List<object>; null when absent.
		public object Value { get; }

		internal DataSnapshot(object pValue)
		{
			Value = pValue;
		}
	}
}
