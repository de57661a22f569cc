// A plain stand-in for the Unity engine, so the library builds and runs outside it: only the
// members that src/ calls. The host's part (the tests, the example) sets Application's values.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public static bool isEditor;
		public static string version = "1.0";
		public static string dataPath = Path.Combine(Directory.GetCurrentDirectory(), "Assets");
		public static string persistentDataPath = Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogWarning(object message)
		{
			Console.WriteLine("Warning: " + message);
		}
	}

	public class Object
	{
	}

	public class TextAsset : Object
	{
		public byte[] bytes;
	}

	public static class Resources
	{
		/*
		 * Reads dataPath/Resources/<path>.bytes, the file a baked config is written to
		 */
		public static Object Load(string path)
		{
			string file = Path.Combine(Application.dataPath, "Resources", path + ".bytes");
			if(!File.Exists(file))
				return null;
			return new TextAsset { bytes = File.ReadAllBytes(file) };
		}
	}

	public class MonoBehaviour : Object
	{
	}

	public class PropertyAttribute : Attribute
	{
	}

	public class TextAreaAttribute : PropertyAttribute
	{
		public TextAreaAttribute(int minLines, int maxLines)
		{
		}
	}
}
