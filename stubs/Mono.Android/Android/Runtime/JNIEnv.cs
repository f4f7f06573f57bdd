// Stand-in for Mono.Android's Android.Runtime.JNIEnv: the JNI calls that bindings make, answered from
// tables. A handle (local or global reference) is a key of the reference table, which holds the Java value
// it refers to: a string, a class (JavaClass) or an object (JavaInstance). Field and method IDs are keys
// too. The Java classes come from JavaClassPath (JavaClasses.cs).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Java.Interop;

namespace Android.Runtime
{
	public static class JNIEnv
	{
		sealed class Reference
		{
			public readonly object Target;
			public readonly bool Global;

			public Reference (object target, bool global)
			{
				Target = target;
				Global = global;
			}
		}

		static readonly object gate = new object ();
		static long last_id = 0x1000;
		static readonly Dictionary<IntPtr, Reference> references = new Dictionary<IntPtr, Reference> ();
		static readonly Dictionary<string, JavaClass> classes = new Dictionary<string, JavaClass> ();
		static readonly Dictionary<Type, JavaClass> managed_classes = new Dictionary<Type, JavaClass> ();
		static readonly Dictionary<IntPtr, JavaField> fields = new Dictionary<IntPtr, JavaField> ();
		static readonly Dictionary<IntPtr, JavaMethod> methods = new Dictionary<IntPtr, JavaMethod> ();

		static IntPtr NextId ()
		{
			return new IntPtr (Interlocked.Add (ref last_id, 4));
		}

		static IntPtr NewReference (object target, bool global)
		{
			// A Java null is the zero handle.
			if (target == null)
				return IntPtr.Zero;
			IntPtr handle = NextId ();
			lock (gate)
				references.Add (handle, new Reference (target, global));
			return handle;
		}

		static void DeleteReference (IntPtr handle, bool global)
		{
			if (handle == IntPtr.Zero)
				return;
			lock (gate) {
				Reference r;
				if (!references.TryGetValue (handle, out r) || r.Global != global)
					throw new ArgumentException (string.Format ("0x{0:x} is not a live {1} reference.", handle.ToInt64 (), global ? "global" : "local"));
				references.Remove (handle);
			}
		}

		internal static bool IsReference (IntPtr handle)
		{
			lock (gate)
				return references.ContainsKey (handle);
		}

		// The Java value that a handle refers to (null for the zero handle).
		internal static object Target (IntPtr handle)
		{
			if (handle == IntPtr.Zero)
				return null;
			lock (gate) {
				Reference r;
				if (references.TryGetValue (handle, out r))
					return r.Target;
			}
			throw new ArgumentException (string.Format ("0x{0:x} is not a live JNI reference.", handle.ToInt64 ()));
		}

		// Frees the reference when transfer hands it over to the receiver.
		internal static void DeleteRef (IntPtr handle, JniHandleOwnership transfer)
		{
			if ((transfer & JniHandleOwnership.TransferLocalRef) != 0)
				DeleteLocalRef (handle);
			else if ((transfer & JniHandleOwnership.TransferGlobalRef) != 0)
				DeleteGlobalRef (handle);
		}

		// The managed type of the object's Java class: a callable wrapper's own type, or a type mapped by
		// TypeManager; null when neither is known.
		internal static Type ManagedTypeOf (IntPtr handle)
		{
			JavaInstance o = Target (handle) as JavaInstance;
			for (JavaClass c = o == null ? null : o.Class; c != null; c = c.Super) {
				Type type = c.ManagedType ?? TypeManager.GetJavaToManagedType (c.Name);
				if (type != null)
					return type;
			}
			return null;
		}

		internal static JavaClass LoadClass (string name)
		{
			lock (gate) {
				JavaClass c;
				if (classes.TryGetValue (name, out c))
					return c;
				c = JavaClassPath.Define (name);
				if (c == null)
					throw new Java.Lang.Exception ("java.lang.NoClassDefFoundError: " + name);
				classes.Add (name, c);
				AssignIds (c);
				return c;
			}
		}

		static void AssignIds (JavaClass c)
		{
			foreach (JavaField f in c.Fields) {
				f.Id = NextId ();
				fields.Add (f.Id, f);
			}
			foreach (JavaMethod m in c.Methods) {
				m.Id = NextId ();
				methods.Add (m.Id, m);
			}
		}

		// The Java class of a managed subclass (its callable wrapper, which the Android build would generate):
		// named by its own [Register] or after the managed type, extending the Java class of its base type.
		static JavaClass ManagedClass (Type type)
		{
			lock (gate) {
				JavaClass c;
				if (managed_classes.TryGetValue (type, out c))
					return c;
				RegisterAttribute baseRegister = type.BaseType.GetCustomAttribute<RegisterAttribute> (false);
				JavaClass super = baseRegister != null && baseRegister.DoNotGenerateAcw ? LoadClass (baseRegister.Name) : ManagedClass (type.BaseType);
				RegisterAttribute own = type.GetCustomAttribute<RegisterAttribute> (false);
				c = new JavaClass (own != null ? own.Name : type.FullName.Replace ('.', '/'), super, type);
				managed_classes.Add (type, c);
				return c;
			}
		}

		static JavaClass ClassOf (IntPtr jclass)
		{
			JavaClass c = Target (jclass) as JavaClass;
			if (c == null)
				throw new ArgumentException ("Not a class reference.", "jclass");
			return c;
		}

		static JavaInstance InstanceOf (IntPtr jobject)
		{
			JavaInstance o = Target (jobject) as JavaInstance;
			if (o == null)
				throw new ArgumentException ("Not an object reference.", "jobject");
			return o;
		}

		static JavaField FieldOf (IntPtr jfieldID, bool isStatic)
		{
			JavaField f;
			lock (gate)
				fields.TryGetValue (jfieldID, out f);
			if (f == null || f.IsStatic != isStatic)
				throw new ArgumentException ("Not a " + (isStatic ? "static" : "instance") + " field ID.", "jfieldID");
			return f;
		}

		static JavaMethod MethodOf (IntPtr jmethod)
		{
			JavaMethod m;
			lock (gate)
				methods.TryGetValue (jmethod, out m);
			if (m == null)
				throw new ArgumentException ("Not a method ID.", "jmethod");
			return m;
		}

		static object[] Arguments (JValue[] parms)
		{
			var args = new object [parms == null ? 0 : parms.Length];
			for (int i = 0; i < args.Length; i++)
				args [i] = parms [i].Value is IntPtr ? Target ((IntPtr) parms [i].Value) : parms [i].Value;
			return args;
		}

		public static IntPtr FindClass (string classname, ref IntPtr cachedJniClassHandle)
		{
			if (cachedJniClassHandle != IntPtr.Zero)
				return cachedJniClassHandle;
			IntPtr handle = NewReference (LoadClass (classname), true);
			// When two threads race, the first handle stored stays and the other is freed.
			if (Interlocked.CompareExchange (ref cachedJniClassHandle, handle, IntPtr.Zero) != IntPtr.Zero)
				DeleteGlobalRef (handle);
			return cachedJniClassHandle;
		}

		public static IntPtr GetStaticFieldID (IntPtr jclass, string name, string sig)
		{
			return FieldID (jclass, name, sig, true);
		}

		public static IntPtr GetFieldID (IntPtr jclass, string name, string sig)
		{
			return FieldID (jclass, name, sig, false);
		}

		static IntPtr FieldID (IntPtr jclass, string name, string sig, bool isStatic)
		{
			JavaField f = ClassOf (jclass).FindField (name, sig, isStatic);
			if (f == null)
				throw new Java.Lang.Exception ("java.lang.NoSuchFieldError: " + name);
			return f.Id;
		}

		public static IntPtr GetStaticObjectField (IntPtr jclass, IntPtr jfieldID)
		{
			ClassOf (jclass);
			return NewReference (FieldOf (jfieldID, true).StaticValue, false);
		}

		public static void SetStaticField (IntPtr jclass, IntPtr jfieldID, IntPtr val)
		{
			ClassOf (jclass);
			FieldOf (jfieldID, true).StaticValue = Target (val);
		}

		public static IntPtr GetObjectField (IntPtr jobject, IntPtr jfieldID)
		{
			JavaInstance o = InstanceOf (jobject);
			return NewReference (o.Get (InstanceField (o, jfieldID)), false);
		}

		public static void SetField (IntPtr jobject, IntPtr jfieldID, IntPtr val)
		{
			JavaInstance o = InstanceOf (jobject);
			o.Set (InstanceField (o, jfieldID), Target (val));
		}

		// The field, when the object's class has it (declared there or inherited).
		static JavaField InstanceField (JavaInstance o, IntPtr jfieldID)
		{
			JavaField f = FieldOf (jfieldID, false);
			if (o.Class.FindField (f.Name, f.Signature, false) != f)
				throw new ArgumentException ("The object's class has no field " + f.Name + ".", "jfieldID");
			return f;
		}

		public static IntPtr NewString (string text)
		{
			return NewReference (text, false);
		}

		public static string GetString (IntPtr value, JniHandleOwnership transfer)
		{
			if (value == IntPtr.Zero)
				return null;
			string text = Target (value) as string;
			if (text == null)
				throw new ArgumentException ("Not a string reference.", "value");
			DeleteRef (value, transfer);
			return text;
		}

		public static IntPtr NewGlobalRef (IntPtr jobject)
		{
			return NewReference (Target (jobject), true);
		}

		public static void DeleteLocalRef (IntPtr jobject)
		{
			DeleteReference (jobject, false);
		}

		public static void DeleteGlobalRef (IntPtr jobject)
		{
			DeleteReference (jobject, true);
		}

		public static IntPtr GetMethodID (IntPtr kls, string name, string signature)
		{
			// Constructors belong to their class; other methods are found in the superclasses too.
			JavaMethod m = ClassOf (kls).FindMethod (name, signature, name != "<init>");
			if (m == null)
				throw new Java.Lang.Exception ("java.lang.NoSuchMethodError: " + name + signature);
			return m.Id;
		}

		public static IntPtr CallObjectMethod (IntPtr jobject, IntPtr jmethod, params JValue[] parms)
		{
			return NewReference (CallVirtual (InstanceOf (jobject), MethodOf (jmethod), Arguments (parms)), false);
		}

		public static IntPtr CallNonvirtualObjectMethod (IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms)
		{
			return NewReference (CallNonvirtual (InstanceOf (jobject), ClassOf (jclass), MethodOf (jmethod), Arguments (parms)), false);
		}

		// Allocates the object; FinishCreateInstance runs its constructor once the peer holds the handle.
		public static IntPtr StartCreateInstance (IntPtr jclass, IntPtr constructorId, params JValue[] constructorParameters)
		{
			return NewReference (new JavaInstance (ClassOf (jclass)), false);
		}

		public static void FinishCreateInstance (IntPtr instance, IntPtr jclass, IntPtr constructorId, params JValue[] constructorParameters)
		{
			CallNonvirtual (InstanceOf (instance), ClassOf (jclass), MethodOf (constructorId), Arguments (constructorParameters));
		}

		// The same for a managed subclass: the object is made of the subclass's own Java class.
		public static IntPtr StartCreateInstance (Type type, string jniCtorSignature, params JValue[] constructorParameters)
		{
			return NewReference (new JavaInstance (ManagedClass (type)), false);
		}

		// A callable wrapper's constructor runs the constructor of the same signature of its bound superclass.
		public static void FinishCreateInstance (IntPtr instance, string jniCtorSignature, params JValue[] constructorParameters)
		{
			JavaInstance o = InstanceOf (instance);
			JavaClass c = o.Class;
			while (c.ManagedType != null)
				c = c.Super;
			JavaMethod ctor = c.FindMethod ("<init>", jniCtorSignature, false);
			if (ctor == null)
				throw new Java.Lang.Exception ("java.lang.NoSuchMethodError: <init>" + jniCtorSignature);
			ctor.Body (o, Arguments (constructorParameters));
		}

		// The method as the class given implements it, whatever the object's own class.
		static object CallNonvirtual (JavaInstance o, JavaClass c, JavaMethod m, object[] args)
		{
			JavaMethod impl = c.FindMethod (m.Name, m.Signature, m.Name != "<init>");
			if (impl == null)
				throw new Java.Lang.Exception ("java.lang.NoSuchMethodError: " + m.Name + m.Signature);
			return impl.Body (o, args);
		}

		// The method as the object's class implements it: a managed override in a callable wrapper's
		// type, else the nearest Java class that has it.
		static object CallVirtual (JavaInstance o, JavaMethod m, object[] args)
		{
			for (JavaClass c = o.Class; c != null; c = c.Super) {
				object result;
				if (c.ManagedType != null) {
					if (TryCallOverride (c.ManagedType, o, m, args, out result))
						return result;
					continue;
				}
				JavaMethod impl = c.FindMethod (m.Name, m.Signature, false);
				if (impl != null)
					return impl.Body (o, args);
			}
			throw new Java.Lang.Exception ("java.lang.AbstractMethodError: " + m.Name + m.Signature);
		}

		// Finds the bound method registered with the Java name and signature; when the managed type
		// overrides it, calls the handler that its [Register] connector names, as a callable wrapper does.
		static bool TryCallOverride (Type type, JavaInstance o, JavaMethod m, object[] args, out object result)
		{
			const BindingFlags declared = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
			result = null;
			for (Type t = type; t != null; t = t.BaseType) {
				foreach (MethodInfo registered in t.GetMethods (declared)) {
					RegisterAttribute r = registered.GetCustomAttribute<RegisterAttribute> (false);
					if (r == null || r.Name != m.Name || r.Signature != m.Signature || string.IsNullOrEmpty (r.Connector))
						continue;
					Type[] parameters = Array.ConvertAll (registered.GetParameters (), p => p.ParameterType);
					MethodInfo impl = type.GetMethod (registered.Name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, parameters, null);
					if (impl == null || !impl.IsVirtual || impl.DeclaringType == t)
						return false;
					// "GetXHandler", or "GetXHandler:Type, Assembly" when another type holds it.
					string[] connector = r.Connector.Split (new [] { ':' }, 2);
					Type holder = connector.Length > 1 ? Type.GetType (connector [1], true) : t;
					MethodInfo getHandler = holder.GetMethod (connector [0], BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
					result = CallHandler ((Delegate) getHandler.Invoke (null, null), o, m, args);
					return true;
				}
			}
			return false;
		}

		static object CallHandler (Delegate handler, JavaInstance o, JavaMethod m, object[] args)
		{
			var locals = new List<IntPtr> ();
			var native = new object [args.Length + 2];
			// The JNIEnv* pointer: there is no native environment here.
			native [0] = IntPtr.Zero;
			native [1] = NewReference (o, false);
			locals.Add ((IntPtr) native [1]);
			for (int i = 0; i < args.Length; i++) {
				if (args [i] is string || args [i] is JavaInstance || args [i] is JavaClass) {
					native [i + 2] = NewReference (args [i], false);
					locals.Add ((IntPtr) native [i + 2]);
				} else
					native [i + 2] = args [i];
			}
			try {
				object result = handler.DynamicInvoke (native);
				char returns = m.Signature [m.Signature.IndexOf (')') + 1];
				if (returns == 'V')
					return null;
				if (returns != 'L' && returns != '[')
					return result;
				// The handler returns a local reference, which passes to the caller.
				IntPtr r = (IntPtr) result;
				object value = Target (r);
				DeleteLocalRef (r);
				return value;
			} catch (TargetInvocationException e) {
				ExceptionDispatchInfo.Capture (e.InnerException).Throw ();
				throw;
			} finally {
				foreach (IntPtr local in locals)
					DeleteLocalRef (local);
			}
		}
	}
}
