// Stand-in for the Java side that bindings reach through JNI (the device's Java classes): each class is a
// table of fields and methods, each object keeps its own field values. Only the classes called are here.
using System;
using System.Collections.Generic;
using Org.Json;

namespace Android.Runtime
{
	internal sealed class JavaClass
	{
		public readonly string Name;
		public readonly JavaClass Super;
		// For the Java class of a managed subclass (its callable wrapper): the managed type, whose
		// overrides of [Register] methods are what Java's virtual calls reach.
		public readonly Type ManagedType;
		public readonly List<JavaField> Fields = new List<JavaField> ();
		public readonly List<JavaMethod> Methods = new List<JavaMethod> ();

		public JavaClass (string name, JavaClass super, Type managedType = null)
		{
			Name = name;
			Super = super;
			ManagedType = managedType;
		}

		public JavaField AddStaticField (string name, string signature, object value)
		{
			var field = new JavaField (name, signature, true) { StaticValue = value };
			Fields.Add (field);
			return field;
		}

		public JavaField AddField (string name, string signature)
		{
			var field = new JavaField (name, signature, false);
			Fields.Add (field);
			return field;
		}

		public void AddMethod (string name, string signature, Func<JavaInstance, object[], object> body)
		{
			Methods.Add (new JavaMethod (name, signature, body));
		}

		// Fields and methods are looked up in the class and then its superclasses, as JNI does.
		public JavaField FindField (string name, string signature, bool isStatic)
		{
			for (JavaClass c = this; c != null; c = c.Super)
				foreach (JavaField f in c.Fields)
					if (f.Name == name && f.Signature == signature && f.IsStatic == isStatic)
						return f;
			return null;
		}

		public JavaMethod FindMethod (string name, string signature, bool inherited = true)
		{
			for (JavaClass c = this; c != null; c = inherited ? c.Super : null)
				foreach (JavaMethod m in c.Methods)
					if (m.Name == name && m.Signature == signature)
						return m;
			return null;
		}
	}

	internal sealed class JavaField
	{
		public readonly string Name;
		public readonly string Signature;
		public readonly bool IsStatic;
		public IntPtr Id;
		public volatile object StaticValue;

		public JavaField (string name, string signature, bool isStatic)
		{
			Name = name;
			Signature = signature;
			IsStatic = isStatic;
		}
	}

	internal sealed class JavaMethod
	{
		public readonly string Name;
		public readonly string Signature;
		public readonly Func<JavaInstance, object[], object> Body;
		public IntPtr Id;

		public JavaMethod (string name, string signature, Func<JavaInstance, object[], object> body)
		{
			Name = name;
			Signature = signature;
			Body = body;
		}
	}

	// A Java object: its class and the values of its instance fields (a string, another object, or null).
	internal sealed class JavaInstance
	{
		public readonly JavaClass Class;
		readonly Dictionary<JavaField, object> values = new Dictionary<JavaField, object> ();

		public JavaInstance (JavaClass javaClass)
		{
			Class = javaClass;
		}

		public object Get (JavaField field)
		{
			lock (values) {
				object value;
				return values.TryGetValue (field, out value) ? value : null;
			}
		}

		public void Set (JavaField field, object value)
		{
			lock (values)
				values [field] = value;
		}
	}

	internal static class JavaClassPath
	{
		const string JavaString = "Ljava/lang/String;";

		static readonly Dictionary<string, Func<JavaClass>> definitions = new Dictionary<string, Func<JavaClass>> {
			{ "java/lang/Object", DefineObject },
			{ "com/galrelio/android/videolibrary/SASPlayerDisplayConfig", DefineSASPlayerDisplayConfig },
		};

		// The class named, made on its first load; null when the class path has no such class.
		public static JavaClass Define (string name)
		{
			Func<JavaClass> define;
			return definitions.TryGetValue (name, out define) ? define () : null;
		}

		static JavaClass DefineObject ()
		{
			var c = new JavaClass ("java/lang/Object", null);
			c.AddMethod ("<init>", "()V", (self, args) => null);
			return c;
		}

		// com.galrelio.android.videolibrary.SASPlayerDisplayConfig, as its binding in 002_Com calls it:
		// the JSON property names (static strings), one default text per label (static, writable), the
		// labels of each object (set from the defaults when the object is made) and toJSONString, which
		// writes the object's labels under the labels property name. The texts are the stand-in's own.
		static JavaClass DefineSASPlayerDisplayConfig ()
		{
			var c = new JavaClass ("com/galrelio/android/videolibrary/SASPlayerDisplayConfig", JNIEnv.LoadClass ("java/lang/Object"));
			JavaField labelsName = c.AddStaticField ("JSON_LABELS_PROPERTY_NAME", JavaString, "labels");
			c.AddStaticField ("JSON_PREROLL_COUNTDOWN_PROPERTY_NAME", JavaString, "prerollCountdown");
			c.AddStaticField ("JSON_MIDROLL_COUNTDOWN_PROPERTY_NAME", JavaString, "midrollCountdown");
			c.AddStaticField ("JSON_POSTROLL_COUNTDOWN_PROPERTY_NAME", JavaString, "postrollCountdown");

			// Each label of an object, with the static field that holds its default.
			var labels = new [] {
				Label (c, "infoButtonLabel", "INFO_BUTTON_LABEL_DEFAULT_VALUE", "More info"),
				Label (c, "skipButtonLabel", "SKIP_BUTTON_LABEL_DEFAULT_VALUE", "Skip"),
				Label (c, "skipMessageLabel", "SKIP_MESSAGE_LABEL_DEFAULT_VALUE", "You can skip this ad in"),
				Label (c, "prerollMessageLabel", "PREROLL_MESSAGE_DEFAULT_VALUE", "Your video will start after this ad"),
				Label (c, "midrollMessageLabel", "MIDROLL_MESSAGE_DEFAULT_VALUE", "Your video will resume after this ad"),
				Label (c, "postrollMessageLabel", "POSTROLL_MESSAGE_DEFAULT_VALUE", "Thank you for watching"),
			};

			c.AddMethod ("<init>", "()V", (self, args) => {
				foreach (KeyValuePair<JavaField, JavaField> label in labels)
					self.Set (label.Key, label.Value.StaticValue);
				return null;
			});
			c.AddMethod ("toJSONString", "()Ljava/lang/String;", (self, args) => {
				var labelsJson = new JSONObject ();
				foreach (KeyValuePair<JavaField, JavaField> label in labels)
					labelsJson.Put (label.Key.Name, (string) self.Get (label.Key));
				var json = new JSONObject ();
				json.Put ((string) labelsName.StaticValue, labelsJson);
				return json.ToString ();
			});
			return c;
		}

		static KeyValuePair<JavaField, JavaField> Label (JavaClass c, string name, string defaultName, string defaultValue)
		{
			return new KeyValuePair<JavaField, JavaField> (c.AddField (name, JavaString), c.AddStaticField (defaultName, JavaString, defaultValue));
		}
	}
}
