/*
 * Attribute that tags a field as a reference into a config table, named by config type, table type
 * and an optional field.
 */
using UnityEngine;

public class UnityReferenceAttribute : PropertyAttribute
{
	public System.Type ConfigType;
	public System.Type TableType;
	public string TableField;

	public UnityReferenceAttribute(System.Type configType, System.Type tableType, string tableField = null)
	{
		this.ConfigType = configType;
		this.TableType = tableType;
		this.TableField = tableField;
	}
}
