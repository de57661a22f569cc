/*
 * Tests the config handle against real files in a fresh temporary folder: each test instance
 * points Application's static paths there, bakes or saves GameConfig bytes, and checks where Data,
 * checksums and versions come from. xUnit builds a new instance for every test, so the constructor
 * and Dispose bracket each test with its own folder and reset statics. The embedded-item and
 * natural-sort checks share the same setup but touch no files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using raksha;
using UnityEngine;
using Xunit;

// Application's paths are static, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameConfig : RakshaDatabase
{
	public int Lives;
}

public class Sword : RakshaItem
{
	public string Name;
}

public class ExpiringHandle : ConfigHandle<GameConfig>
{
	public ExpiringHandle() : base(new RakshaRoot(), new RakshaRoot())
	{
	}

	/// <summary>
	/// Forces every cache lookup to count as expired, so loads should skip the saved cache and use
	/// the baked file.
	/// </summary>
	protected override bool IsCacheExpired()
	{
		return true;
	}
}

public class ConfigHandleTests : IDisposable
{
	/// <summary>
	/// A random name per instance keeps files from one test out of the next; Dispose deletes the
	/// folder recursively.
	/// </summary>
	readonly string _dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
	readonly ConfigHandle<GameConfig> _handle = new ConfigHandle<GameConfig>(new RakshaRoot(), new RakshaRoot());
	readonly byte[] _junk = Encoding.UTF8.GetBytes("not a config");

	public ConfigHandleTests()
	{
		Directory.CreateDirectory(_dir);
		Application.dataPath = Path.Combine(_dir, "Assets");
		Application.persistentDataPath = Path.Combine(_dir, "Persistent");
		// The baked version read in SaveBakedWritesTheResourceThatBakedConfigReadsBack is built
		// from this value, so it must match "baked-2.1" there.
		Application.version = "2.1";
		Application.isEditor = false;
	}

	public void Dispose()
	{
		// isEditor is static, so it is reset even when an editor test fails midway.
		Application.isEditor = false;
		Directory.Delete(_dir, true);
	}

	static GameConfig Config(int lives, string version = "v1")
	{
		var config = new GameConfig { Lives = lives };
		config.SetVersion(version);
		return config;
	}

	string CachePath
	{
		// The cache file is expected at persistentDataPath with the config type's name plus
		// ".bytes".
		get { return Path.Combine(Application.persistentDataPath, "GameConfig.bytes"); }
	}

	void Bake(int lives)
	{
		_handle.SaveBaked(Config(lives));
		// Unloading drops the in-memory baked config, so the next read comes from the file just
		// written.
		_handle.UnloadBaked();
	}

	[Fact]
	public void DataLoadsCacheElseBakedElseEmpty()
	{
		int changed = 0;
		_handle.ConfigChanged += () => changed++;
		// With neither cache nor baked file present, Data is expected to be an empty config with
		// Lives 0 rather than null.
		Assert.Equal(0, _handle.Data.Lives);
		Bake(2);
		_handle.Save(Config(3).ToBytes());
		_handle.Reload();
		Assert.Equal(3, _handle.Data.Lives);
		Assert.Contains(_handle.Data, _handle.Root.Items);
		_handle.DeleteCached();
		_handle.Reload();
		Assert.Equal(2, _handle.Data.Lives);
		Assert.Equal(3, changed);
	}

	[Fact]
	public void CacheFallsBackToBakedWhenExpiredOrEmpty()
	{
		Bake(2);
		var expiring = new ExpiringHandle();
		expiring.Save(Config(3).ToBytes());
		Assert.Equal(2, expiring.Data.Lives);
		Assert.False(File.Exists(CachePath));

		// An empty cache file counts as no cache, so Data falls back to the baked Lives 2.
		File.WriteAllBytes(CachePath, new byte[0]);
		Assert.Equal(2, _handle.Data.Lives);
		Assert.Equal(ChecksumCalculator.Calc(Config(2).ToBytes()), _handle.Checksum);
	}

	[Fact]
	public void SetParsesBytesAndSaveWritesTheCache()
	{
		int changed = 0;
		_handle.ConfigChanged += () => changed++;
		byte[] bytes = Config(5).ToBytes();
		_handle.Set(bytes);
		Assert.Equal(5, _handle.Data.Lives);
		Assert.Contains(_handle.Data, _handle.Root.Items);
		Assert.Equal(ChecksumCalculator.Calc(bytes), _handle.Checksum);
		Assert.Equal(1, changed);

		_handle.Save(bytes);
		Assert.Equal(bytes, _handle.DataBytes());
		_handle.DeleteCached();
		Assert.False(File.Exists(CachePath));
		Assert.Null(_handle.DataBytes());
		Bake(6);
		Assert.Equal(Config(6).ToBytes(), _handle.DataBytes());
	}

	[Fact]
	public void BytesThatDontParseThrowFromSetAndFallBackInLoaders()
	{
		Assert.ThrowsAny<Exception>(() => _handle.Set(_junk));
		Assert.False(_handle.HasData);
		Bake(2);
		// Unparseable cache bytes are written without throwing, and loading then falls back to the
		// baked config.
		_handle.Save(_junk);
		Assert.Equal(2, _handle.Data.Lives);
		Assert.Equal(ChecksumCalculator.Calc(Config(2).ToBytes()), _handle.Checksum);
		_handle.SaveToFile(_junk, _handle.GetBakedFilePath(), out _);
		_handle.UnloadBaked();
		// Junk in the baked file yields an empty BakedConfig (Lives 0) instead of an exception.
		Assert.Equal(0, _handle.BakedConfig.Lives);
	}

	[Fact]
	public void SaveBakedWritesTheResourceThatBakedConfigReadsBack()
	{
		string reimported = null;
		Action<string> onReimport = path => reimported = path;
		ConfigHandleBase.OnReimportAsset += onReimport;
		var config = Config(4);
		Assert.True(_handle.PrepToForBaking(config, false));
		Assert.Equal("baked-2.1", config.GetVersion());
		_handle.SaveBaked(config);
		ConfigHandleBase.OnReimportAsset -= onReimport;
		// The reimport path is relative to the project with forward slashes, whatever the absolute
		// dataPath is.
		Assert.Equal("Assets/Resources/GameConfig.bytes", reimported);
		Assert.Equal(ChecksumCalculator.Calc(config.ToBytes()), _handle.Checksum);

		_handle.UnloadBaked();
		var baked = _handle.BakedConfig;
		Assert.NotSame(config, baked);
		Assert.Equal(4, baked.Lives);
		Assert.Equal("baked-2.1", baked.GetVersion());
		Assert.Contains(baked, _handle.BakedRoot.Items);
		// The baked config registers in BakedRoot only, keeping it apart from the root used for
		// live data.
		Assert.DoesNotContain(baked, _handle.Root.Items);

		_handle.DeleteBaked();
		Assert.False(File.Exists(_handle.GetBakedFilePath()));
		Assert.Equal(0, _handle.BakedConfig.Lives);
	}

	[Fact]
	public void VersionAndChecksumPreferTheSetConfig()
	{
		Bake(1);
		Assert.Equal(ChecksumCalculator.Calc(Config(1).ToBytes()), _handle.Checksum);
		byte[] bytes = Config(2, "v2").ToBytes();
		_handle.Set(bytes);
		// Outside the editor the fake version is expected to be ignored, so VersionForServer stays
		// "v2".
		_handle.FakeVersionForServer = "fake";
		Assert.Equal("v2", _handle.Version);
		Assert.Equal("v2", _handle.VersionForServer);
		Assert.Equal(ChecksumCalculator.Calc(bytes), _handle.Checksum);
		// Pins Calc to a fixed 32-character lowercase hex digest of the three ASCII bytes "abc".
		Assert.Equal("900150983cd24fb0d6963f7d28e17f72", ChecksumCalculator.Calc(Encoding.ASCII.GetBytes("abc")));
	}

	[Fact]
	public void EditorSavesNothingRaisesCheckBakeFirstAndFakesTheVersion()
	{
		Application.isEditor = true;
		// In the editor Save writes no cache file.
		_handle.Save(Config(3).ToBytes());
		Assert.False(File.Exists(CachePath));
		// CheckBake fires before the editor loads Data, so the baked file written here (Lives 8)
		// is what Data reads.
		_handle.CheckBake += () => _handle.SaveToFile(Config(8).ToBytes(), _handle.GetBakedFilePath(), out _);
		Assert.Equal(8, _handle.Data.Lives);
		_handle.FakeVersionForServer = "fake";
		Assert.Equal("fake", _handle.VersionForServer);
	}

	[Fact]
	public void MissingDataReachesSubscribers()
	{
		object[] seen = null;
		_handle.OnInGameMissingData += (table, key, value) => seen = new object[] { table, key, value };
		_handle.HandleInGameMissingData("weapons", "sword", 3);
		Assert.Equal(new object[] { "weapons", "sword", 3 }, seen);
	}

	[Fact]
	public void NaturalSortOrdersNumbersByValueIgnoringCase()
	{
		var names = new List<string> { "file10", "File2", "file1", "file" };
		names.Sort(ConfigUtils.NaturalSortCompare);
		Assert.Equal(new[] { "file", "file1", "File2", "file10" }, names);
		// Both digit runs exceed the long range (20 and 21 digits), so the comparison must still
		// order them by value: 99999999999999999999 before 100000000000000000000.
		Assert.True(ConfigUtils.NaturalSortCompare("id99999999999999999999", "id100000000000000000000") < 0);
	}

	[Fact]
	public void EmbeddedItemRoundTripsThroughTheJsonBlob()
	{
		var embedded = new UnityEmbeddedRakshaItem<Sword>();
		var sword = new Sword { Name = "Excalibur" };
		embedded.SaveToJsonBlob(sword);
		Assert.Same(sword, embedded.Item);
		var loaded = new UnityEmbeddedRakshaItem<Sword> { JsonBlob = embedded.JsonBlob };
		loaded.LoadFromJsonBlob();
		Assert.Equal("Excalibur", ((Sword) loaded.Item).Name);

		// Saving null clears the blob, and loading a null blob leaves Item null.
		embedded.SaveToJsonBlob(null);
		Assert.Null(embedded.JsonBlob);
		embedded.LoadFromJsonBlob();
		Assert.Null(embedded.Item);
	}
}
