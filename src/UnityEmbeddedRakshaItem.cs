/*
 * Keeps a config item as JSON text on a Unity component and converts it to and from a typed item.
 * SaveToJsonBlob stores the item together with its serialized JSON, and LoadFromJsonBlob rebuilds
 * the typed item from that text.
 */
using raksha;
using System;
using UnityEngine;

public partial class UnityEmbeddedRakshaItem<BASE_TYPE>
	: AbstractUnityEmbeddedRakshaItem
	where BASE_TYPE : RakshaItem, new()
{
	public override RakshaItem Item
	{
		get { return _typedItem; }
		// Assigning an item that is not a BASE_TYPE throws InvalidCastException from the cast.
		set { _typedItem = (BASE_TYPE) value; }
	}
	public override System.Type ItemBaseType
	{
		get { return typeof(BASE_TYPE); }
	}

	private BASE_TYPE _typedItem;

	public override void LoadFromJsonBlob()
	{
		// A null or empty blob yields a null item.
		if (!String.IsNullOrEmpty(JsonBlob))
			_typedItem = RakshaJson.Deserialize<BASE_TYPE>(JsonBlob, true);
		else
			_typedItem = null;
	}
}


public abstract class AbstractUnityEmbeddedRakshaItem : MonoBehaviour
{
	[TextArea(5, 10)]
	public string JsonBlob;

	public abstract RakshaItem Item { get; set; }
	public abstract System.Type ItemBaseType { get; }

	public static Func<System.Type, Exception, RakshaItem> JsonDeserializeFailedHandle;
	public abstract void LoadFromJsonBlob();

	public virtual void SaveToJsonBlob(RakshaItem item)
	{
		Item = item;
		if (item != null) 
			JsonBlob = RakshaJson.Serialize(item);
		else 
			JsonBlob = null;
	}
}
