// Does the engine's part for one run of the library: points Application at a folder (the first
// argument, else a new temporary one) and drives one ConfigHandle through baking, loading, new
// bytes, an embedded item and the natural sort.
using System;
using System.Collections.Generic;
using System.IO;
using raksha;
using UnityEngine;

string folder = args.Length > 0 ? args[0] : Directory.CreateTempSubdirectory("raksha-example").FullName;
Application.dataPath = Path.Combine(folder, "Assets");
Application.persistentDataPath = Path.Combine(folder, "Persistent");
var handle = new ConfigHandle<ShopConfig>(new RakshaRoot(), new RakshaRoot());

// 1. Bake a config
var baked = new ShopConfig { Title = "Spring sale", Discount = 10 };
handle.PrepToForBaking(baked, false);
handle.SaveBaked(baked);
handle.UnloadBaked();
Console.WriteLine("1. Baked to " + handle.GetBakedFilePath());

// 2. Data comes from the baked file
Console.WriteLine("2. Data: " + handle.Data.Title + " " + handle.Data.Discount + "%, version " + handle.Version + ", checksum " + handle.Checksum);

// 3. New bytes, saved to the cache and loaded back from it
var update = new ShopConfig { Title = "Summer sale", Discount = 25 };
update.SetVersion("server-7");
byte[] bytes = update.ToBytes();
handle.Set(bytes);
handle.Save(bytes);
handle.Reload();
Console.WriteLine("3. Data: " + handle.Data.Title + " " + handle.Data.Discount + "%, version " + handle.Version + ", checksum " + handle.Checksum + ", " + handle.DataBytes().Length + " bytes");

// 4. An item embedded in a MonoBehaviour
var embedded = new UnityEmbeddedRakshaItem<ShopConfig>();
embedded.SaveToJsonBlob(update);
Console.WriteLine("4. JsonBlob: " + embedded.JsonBlob);
embedded.LoadFromJsonBlob();
Console.WriteLine("   Loaded back: " + ((ShopConfig) embedded.Item).Title);

// 5. Natural sort
var names = new List<string> { "level10", "Level2", "level1" };
names.Sort(ConfigUtils.NaturalSortCompare);
Console.WriteLine("5. Sorted: " + String.Join(", ", names));

public class ShopConfig : RakshaDatabase
{
	public string Title;
	public int Discount;
}
