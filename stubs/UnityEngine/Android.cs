// Stand-in for Unity's Android bridge (AndroidJavaClass, AndroidJavaObject): there is no device, so
// each object records the calls made on it, and starting an activity logs the intent's calls.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		protected readonly string className;
		readonly List<string> calls = new List<string>();

		public AndroidJavaObject(string className, params object[] args) { this.className = className; }

		public override string ToString() => className;

		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			Call(methodName, args);
			return (ReturnType)(object)this;
		}

		public void Call(string methodName, params object[] args)
		{
			if (methodName == "startActivity" && args.Length == 1 && args[0] is AndroidJavaObject intent)
				Debug.Log(className + ".startActivity(" + intent + "): " + string.Join("; ", intent.calls));
			calls.Add(methodName + "(" + string.Join(", ", args) + ")");
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }

		/// <summary>A string field reads "class.field"; an object field is a recorded object of that name.</summary>
		public FieldType GetStatic<FieldType>(string fieldName)
		{
			string value = className + "." + fieldName;
			return typeof(FieldType) == typeof(string) ? (FieldType)(object)value : (FieldType)(object)new AndroidJavaObject(value);
		}

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			return (ReturnType)(object)new AndroidJavaObject(className + "." + methodName + "(" + string.Join(", ", args) + ")");
		}
	}
}
