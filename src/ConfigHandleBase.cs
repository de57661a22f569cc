using System;
using raksha;

/*
 * Base for ConfigHandle<TO>
 *
 */
public abstract class ConfigHandleBase
{
	/*
	 * The app data (configs)
	 */
	public raksha.RakshaRoot Root;
	/// <summary>
	/// Kept apart from Root so bundled data can be loaded without touching live configs.
	/// </summary>
	public readonly raksha.RakshaRoot BakedRoot;

	/// <summary>
	/// The baked root defaults to a fresh empty root here.
	/// </summary>
	[Obsolete]
	public ConfigHandleBase(raksha.RakshaRoot root) : this(root, new raksha.RakshaRoot())
	{
	}

	public ConfigHandleBase(raksha.RakshaRoot root, raksha.RakshaRoot bakedRoot)
	{
		Root = root;
		BakedRoot = bakedRoot;
	}

	/*
	 * Fired whenever the data change
	 */
	public event Action ConfigChanged;
	protected void AnnounceConfigChanged()
	{
		// Invoked through the field after a null check, so raising with no subscribers is a no-op.
		if(ConfigChanged != null)
			ConfigChanged();
	}

	public event Action CheckBake;
	protected void AnnounceCheckBake()
	{
		if(CheckBake != null)
			CheckBake();
	}

	/*
	 * Used in real-config manipulations (promote, rollback)
	 * Used by config ToolIntegration to refresh config files in Unity Asset Manager
	 */
	public static event Action<string> OnReimportAsset;
	/// <summary>
	/// Static, so one subscriber sees reimports from every handle.
	/// </summary>
	protected static void TriggerReimportAsset(string assetPath)
	{
		if(OnReimportAsset != null)
			OnReimportAsset(assetPath);
	}

	public abstract string Name { get; }

	public abstract string Version { get; }

	public abstract string Checksum { get; }

	public abstract string PreferredVariant { get; }

	public abstract bool HasData { get; }

	public abstract void Save(byte[] bytes);

	public abstract void Set(byte[] bytes);

	public abstract byte[] DataBytes();
}
