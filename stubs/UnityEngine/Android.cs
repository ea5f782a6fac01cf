/*
 * Stand-in for the engine: the phone's Java side is not here. Each call is printed ("java: ...")
 * and answers the type's default (a further stand-in object where a Java object is asked for), so
 * nothing is ever bought.
 */
using System.Linq;

namespace UnityEngine {
	public class AndroidJavaObject {
		protected string className;
		public AndroidJavaObject(string className, params object[] args) {
			this.className = className;
			if (!(this is AndroidJavaClass)) {
				Engine.Print("java: new " + className + "(" + Args(args) + ")");
			}
		}
		internal static string Args(object[] args) {
			return args == null ? "" : string.Join(", ", args.Select(a => a == null ? "null" : a is string ? "\"" + a + "\"" : a.ToString()));
		}

		// args null: a field read; otherwise a method call.
		T Answer<T>(string what, object[] args) {
			Engine.Print("java: " + className + "." + what + (args == null ? "" : "(" + Args(args) + ")"));
			if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T))) {
				return (T)(object)new AndroidJavaObject(className + "." + what, true);
			}
			if (typeof(T) == typeof(string)) {
				return (T)(object)null;
			}
			return default(T);
		}
		AndroidJavaObject(string name, bool quiet) {
			className = name;
		}

		public void Call(string methodName, params object[] args) {
			Answer<object>(methodName, args);
		}
		public T Call<T>(string methodName, params object[] args) {
			return Answer<T>(methodName, args);
		}
		public T GetStatic<T>(string fieldName) {
			return Answer<T>(fieldName, null);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) : base(className) {
		}
	}
}
