// A small working replacement for the outside raksha library, which can't be had here: only the
// members that src/ calls. Items travel as JSON of their public fields through Newtonsoft.Json;
// the byte format of ToBytes / FromBytes is this stand-in's own (that JSON as UTF-8).
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;

namespace raksha
{
	public class RakshaItem
	{
	}

	public class RakshaRoot
	{
		public readonly List<RakshaItem> Items = new List<RakshaItem>();

		/*
		 * Records the item once; the flag is taken and not used by the stand-in
		 */
		public void Register(RakshaItem item, bool flag)
		{
			if(!Items.Contains(item))
				Items.Add(item);
		}
	}

	public class RakshaDatabase : RakshaItem
	{
		public string Version;

		public string GetVersion()
		{
			return Version;
		}

		public void SetVersion(string version)
		{
			Version = version;
		}

		public void RegisterToRoot(RakshaRoot root, bool flag)
		{
			root.Register(this, flag);
		}

		public byte[] ToBytes()
		{
			return Encoding.UTF8.GetBytes(RakshaJson.Serialize(this));
		}
	}

	public static class ProtoInput
	{
		/*
		 * A new T from what ToBytes wrote; the root is left to the caller to register in
		 */
		public static T FromBytes<T>(byte[] bytes, RakshaRoot root) where T : RakshaItem
		{
			T item = RakshaJson.Deserialize<T>(Encoding.UTF8.GetString(bytes), true);
			if(item == null)
				throw new FormatException("No " + typeof(T).Name + " in the bytes");
			return item;
		}
	}

	public static class RakshaJson
	{
		public static string Serialize(RakshaItem item)
		{
			return JsonConvert.SerializeObject(item);
		}

		/*
		 * The flag is taken and not used by the stand-in
		 */
		public static T Deserialize<T>(string json, bool flag)
		{
			return JsonConvert.DeserializeObject<T>(json);
		}
	}
}
