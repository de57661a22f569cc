/*
 * Manages one config type's data, which comes from a per-device cache file, else a baked resource,
 * else a fresh empty instance. Data loads lazily through Load on first access, and Set registers
 * it with Root and raises ConfigChanged. Save writes bytes to the cache outside the editor, and
 * SaveBaked writes the baked file and asks for an asset reimport. Successful byte reads and writes
 * record an MD5 checksum, and Checksum prefers the cache one over the baked one.
 */
using System;
using System.IO;
using System.Linq;
using raksha;
using UnityEngine;
using Object = System.Object;

/*
 * Used to store specific forms of configs / databases
 */
public class ConfigHandle<TO>
	: ConfigHandleBase
	where TO : RakshaDatabase
{
	/// <summary>
	/// Read only in the editor, where VersionForServer returns it instead of Version when it is
	/// non-null.
	/// </summary>
	public string FakeVersionForServer;

	public ConfigHandle(raksha.RakshaRoot root, raksha.RakshaRoot bakedRoot)
		: base(root, bakedRoot)
	{
	}

	private string _cachedChecksum;
	private string _bakedChecksum;
	public override string Checksum
	{
		// The cache checksum wins once a cache file has been loaded, saved or Set from bytes;
		// otherwise the baked checksum is used, and the result is null if neither has been
		// computed.
		get { return _cachedChecksum ?? _bakedChecksum; }
	}
	

	/*
	 * The resource file name
	 */
	public override string Name
	{
		get { return typeof(TO).Name; }
	}

	/*
	 * The actual data (config to)
	 */
	protected TO _data;
	public virtual TO Data
	{
		get
		{
			// Load never returns null, so _data is filled after this call; Reload clears _data to
			// force a fresh load here.
			if(_data == null)
				Set(Load());
			return _data;
		}
	}
	public override bool HasData
	{
		get { return _data != null; }
	}

	/*
	 * The baked data (config to)
	 */
	protected TO _bakedConfig;
	public virtual TO BakedConfig
	{
		get
		{
			// Kept after the first load; UnloadBaked clears it so the next access re-reads the
			// resource.
			if(_bakedConfig == null)
				_bakedConfig = LoadBaked();
			return _bakedConfig;
		}
	}

	public override string PreferredVariant
	{
		get { return null; }
	}

	public override void Save(byte[] bytes)
	{
		// In the editor nothing is written, and _cachedChecksum keeps its previous value.
		if(!Application.isEditor)
			SaveToFile(bytes, GetCachePath(), out _cachedChecksum);
	}

	public void DeleteCached()
	{
		try
		{
			string path = GetCachePath();
			if(File.Exists(path))
				File.Delete(path);
		}
		catch(Exception e)
		{
			// Failures are only logged, so callers cannot tell whether the file is gone.
			Logger.WarnCh(RakshaConsts.LOG_CH, "DeleteCache error: " + e);
		}
	}

	public void Reload()
	{
		// Drops only the in-memory data; ConfigChanged is not raised until the next Data access
		// calls Set.
		_data = null;
	}

	public override string Version
	{
		get { return Data.GetVersion(); }
	}

	public virtual void SetVersion(TO configTo, string str)
	{
		configTo.SetVersion(str);
	}

	public virtual void Set(TO config)
	{
		this._data = config;
		// A null config clears the data without registering anything or raising ConfigChanged.
		if(config != null)
		{
			config.RegisterToRoot(Root, true);
			AnnounceConfigChanged();
		}
	}

	protected TO LoadCache()
	{
		// Yields null and a null checksum when the cache file is missing, empty or fails to parse.
		return LoadFromFile(GetCachePath(), Root, out _cachedChecksum);
	}

	protected TO LoadBaked()
	{
		TO data = null;
		try
		{
			// Raises CheckBake before reading, so editor listeners can update the baked resource
			// first.
			if(Application.isEditor)
			{
				// Allow last-minute sync hook; primarily for in-editor
				AnnounceCheckBake();
			}

			byte[] bytes = LoadBakedBytes();
			if(bytes != null)
			{
				// Parsed into BakedRoot rather than Root, which keeps baked data apart from the
				// live data.
				data = raksha.ProtoInput.FromBytes<TO>(bytes, BakedRoot);
				_bakedChecksum = ChecksumCalculator.Calc(bytes);
				BakedRoot.Register(data, true);
			}
		}
		catch(Exception e)
		{
			Logger.Warn(RakshaConsts.LOG_CH, e);
		}

		// A missing resource or a read or parse failure falls back to an empty instance, so
		// LoadBaked always returns an instance.
		if(data == null)
			data = (TO) Activator.CreateInstance(typeof(TO));
		data.RegisterToRoot(BakedRoot, true);

		return data;
	}
	public virtual string GetBakedResourcePath()
	{
		return Name;
	}
	public string GetBakedProjectPath()
	{
		return "Assets/Resources/" + GetBakedResourcePath() + ".bytes";
	}
	public virtual string GetBakedFilePath()
	{
		// An absolute path under the project's Assets/Resources folder, the same file that
		// GetBakedProjectPath names relative to the project.
		return Path.Combine(Application.dataPath, "Resources/" + GetBakedResourcePath() + ".bytes");
	}

	public void SaveBaked(TO to)
	{
		string path = GetBakedFilePath();
		Debug.Log("Saving baked " + to.GetType() + " " + to.GetVersion() + " to " + path + " " + Environment.StackTrace);
		this._bakedConfig = to;
		// The checksum is only set if the write succeeds, and the reimport is requested either
		// way.
		SaveToFile(to.ToBytes(), path, out _bakedChecksum);
		TriggerReimportAsset(GetBakedProjectPath());
	}

	/*
	 * Unloads the in memory baked file.  This doesn't manipulate any real in-editor baked files or commit any actual changes
	 */
	public void UnloadBaked()
	{
		this._bakedConfig = null;
	}

	/*
	 * Deletes any actual baked file from disk.  Note, if it's included in the app, then the result baked file
	 * cannot be deleted and a reinstall/upgrade might be necesssary.
	 */
	public void DeleteBaked()
	{
		UnloadBaked();
		string path = GetBakedFilePath();
		if(File.Exists(path))
			File.Delete(path);
	}

	/*
	 * Sets the version to "baked-" + Application.version
	 */
	public virtual bool PrepToForBaking(TO to, bool strip)
	{
		// For example, with Application.version 1.2 the version becomes baked-1.2; the strip flag
		// is not used here.
		SetVersion(to, ("baked-" + Application.version));
		return true;
	}

	public bool SaveToFile(byte[] bytes, string path, out string checksum)
	{
		bool success = false;
		checksum = null;
		// A null or empty path or null bytes returns false with a null checksum.
		if(!String.IsNullOrEmpty(path) && bytes != null)
		{
			try
			{
				// Missing parent folders are created first so the write does not fail on a fresh
				// install.
				if(!Directory.Exists(Path.GetDirectoryName(path)))
				{
					Directory.CreateDirectory(Path.GetDirectoryName(path));
				}

				File.WriteAllBytes(path, bytes);
				// Computed only after the write succeeds, so a failed write leaves the checksum
				// null.
				checksum = ChecksumCalculator.Calc(bytes);
				success = true;
			}
			catch(Exception e)
			{
				Logger.WarnCh(RakshaConsts.LOG_CH, "Error saving to " + path + "\n" + e);
			}
		}

		return success;
	}

	private byte[] LoadBakedBytes()
	{
		// Resources.Load takes the path without its extension, so the default resolves
		// Resources/<Name>.bytes as a TextAsset.
		TextAsset asset = Resources.Load(GetBakedResourcePath()) as TextAsset;
		return asset != null ? asset.bytes : null;
	}


	private byte[] LoadFromFile(string filename)
	{
		if(String.IsNullOrEmpty(filename))
			return null;
		if(!File.Exists(filename))
		 	return null;

		return File.ReadAllBytes(filename);
	}

	public TO LoadFromFile(string filename, raksha.RakshaRoot root, out string checksum)
	{
		checksum = null;
		TO to = null;
		try
		{
			byte[] bytes = LoadFromFile(filename);
			// An empty file is treated like a missing one and yields null.
			if(bytes != null && bytes.Length > 0)
			{
				to = raksha.ProtoInput.FromBytes<TO>(bytes, root);
				checksum = ChecksumCalculator.Calc(bytes);
			}
		}
		catch(Exception e)
		{
			Logger.WarnCh(RakshaConsts.LOG_CH, e);
		}
		return to;
	}

	public override byte[] DataBytes()
	{
		// The cache file is preferred; the baked resource is used when the cache is missing or
		// empty, and the result can still be null.
		var bytes = LoadFromFile(GetCachePath());
		if((bytes == null || bytes.Length == 0))
			bytes = LoadBakedBytes();
		return bytes;
	}

	public override void Set(byte[] bytes)
	{
		var to = raksha.ProtoInput.FromBytes<TO>(bytes, Root);
		// Taken from the given bytes, so Checksum reports this data even though nothing was
		// written to disk.
		_cachedChecksum = ChecksumCalculator.Calc(bytes);
		Set(to);
	}

	protected virtual bool IsCacheExpired()
	{
		return false;
	}

	public virtual TO Load()
	{
		TO to = null;
		string wasLoaded = Name;
		// IsCacheExpired is false here; an override returning true makes Load delete the cache and
		// skip it.
		if(IsCacheExpired())
		{
			Logger.DebugCh(RakshaConsts.LOG_CH, "" + Name + ": " + "CacheExpired, gonna try delete...");
			DeleteCached();
			wasLoaded += " -expired";
		}
		else
		{
			to = LoadCache();
		}

		// The fallback order is cache, then baked.
		if(to == null)
		{
			TO baked = BakedConfig;
			if(baked != null)
			{
				to = baked;
				wasLoaded += " -baked";
			}
		}
		else
			wasLoaded += " -cached";

		if(to == null)
		{
			// Reached only when an overriding BakedConfig returns null, since LoadBaked itself
			// always returns an instance.
			to = (TO) Activator.CreateInstance(typeof(TO));
			Logger.WarnCh(RakshaConsts.LOG_CH, "Failed to load " + wasLoaded + " using empty data. load type: ");
		}
		else
		{
			wasLoaded += " v" + to.GetVersion();
			Logger.DebugCh(RakshaConsts.LOG_CH, "Loaded " + wasLoaded + "\n" + System.Environment.StackTrace);
		}
		return to;
	}

	/*
	 * Full path of the cache file location
	 */
	public virtual string GetCachePath()
	{
		// For example, a TO named ShopConfig maps to <persistentDataPath>/ShopConfig.bytes.
		return Application.persistentDataPath + "/" + Name + ".bytes";
	}

	public string VersionForServer
	{
		get
		{
			// Outside the editor FakeVersionForServer is ignored.
			if(!Application.isEditor)
			{
				return Version;
			}
			return FakeVersionForServer ?? Version;
		}
	}
	/*
	 * Called when attempting to access some value at a key that doesn't exist.
	 * Allows later backfilling with default values
	 */
	public event Action<string, string, object> OnInGameMissingData;

	/// <summary>
	/// Forwards a missing table/key lookup to any subscribers, which may backfill a default value.
	/// </summary>
	public void HandleInGameMissingData(string table, string key, object value)
	{
		if(OnInGameMissingData != null)
			OnInGameMissingData(table, key, value);
	}
}
