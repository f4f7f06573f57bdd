/*
 * Exposes a Java class from an Android library to C# through JNI. Ten static String fields and six
 * instance String fields become C# properties, a constructor creates the backing Java object, and
 * ToJSONString calls the Java method of that name. Every property and method shares the class
 * handle from class_ref, and each one caches its JNI field or method ID in a static IntPtr on
 * first use so that later calls skip the lookup. Static properties act on the Java class's own
 * fields, while instance properties act on the Java object behind Handle. Calls also flow the
 * other way: when Java invokes toJSONString on an object backed by a managed subclass, the
 * registered handler routes the call into the C# override.
 */
using System;
using System.Runtime;
using System.Text;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Com.Galrelio.Android.Videolibrary {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.galrelio.android.videolibrary']/class[@name='SASPlayerDisplayConfig']"
	[global::Android.Runtime.Register ("com/galrelio/android/videolibrary/SASPlayerDisplayConfig", DoNotGenerateAcw=true)]
	public partial class SASPlayerDisplayConfig : global::Java.Lang.Object {

		/// <summary>
		/// Cached JNI field ID for the static Java field, shared by the getter and the setter.
		/// IntPtr.Zero means it has not been looked up yet, and once set it stays valid while the
		/// class is loaded.
		/// </summary>
		static IntPtr INFO_BUTTON_LABEL_DEFAULT_VALUE_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.galrelio.android.videolibrary']/class[@name='SASPlayerDisplayConfig']/field[@name='INFO_BUTTON_LABEL_DEFAULT_VALUE']"
		[Register ("INFO_BUTTON_LABEL_DEFAULT_VALUE")]
		public static string InfoButtonLabelDefaultValue {
			// Reads the Java value on every access rather than keeping a C# copy, so a change made
			// from Java code shows up on the next read.
			get {
				// The name and the signature "Ljava/lang/String;" must both match the Java
				// declaration, because JNI resolves a field by name and type together.
				if (INFO_BUTTON_LABEL_DEFAULT_VALUE_jfieldId == IntPtr.Zero)
					INFO_BUTTON_LABEL_DEFAULT_VALUE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "INFO_BUTTON_LABEL_DEFAULT_VALUE", "Ljava/lang/String;");
				// The result is a JNI local reference to the Java string, not the text itself.
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, INFO_BUTTON_LABEL_DEFAULT_VALUE_jfieldId);
				// TransferLocalRef hands the local reference to GetString, which converts it to a
				// .NET string and releases the reference, so the getter leaves no local reference
				// behind; without that, many reads inside one native frame could fill the JNI
				// local reference table.
				return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef);
			}
			// Writing replaces the Java static field for the whole process, so every instance and
			// every Java caller reading this field sees the new value.
			set {
				if (INFO_BUTTON_LABEL_DEFAULT_VALUE_jfieldId == IntPtr.Zero)
					INFO_BUTTON_LABEL_DEFAULT_VALUE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "INFO_BUTTON_LABEL_DEFAULT_VALUE", "Ljava/lang/String;");
				// NewString copies the .NET text into a new Java string and returns a local
				// reference that this setter owns.
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					// The Java field keeps its own reference to the string object, so the local
					// reference is no longer needed once this call returns.
					JNIEnv.SetStaticField (class_ref, INFO_BUTTON_LABEL_DEFAULT_VALUE_jfieldId, native_value);
				} finally {
					// Runs even when SetStaticField throws, so a failed write does not leak the
					// local reference.
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		/// <summary>
		/// Same lazy-ID pattern as above. Each static property has its own cache field, so
		/// resolving one Java field never resolves another.
		/// </summary>
		static IntPtr JSON_LABELS_PROPERTY_NAME_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.galrelio.android.videolibrary']/class[@name='SASPlayerDisplayConfig']/field[@name='JSON_LABELS_PROPERTY_NAME']"
		[Register ("JSON_LABELS_PROPERTY_NAME")]
		public static string JsonLabelsPropertyName {
			get {
				if (JSON_LABELS_PROPERTY_NAME_jfieldId == IntPtr.Zero)
					JSON_LABELS_PROPERTY_NAME_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "JSON_LABELS_PROPERTY_NAME", "Ljava/lang/String;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, JSON_LABELS_PROPERTY_NAME_jfieldId);
				return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (JSON_LABELS_PROPERTY_NAME_jfieldId == IntPtr.Zero)
					JSON_LABELS_PROPERTY_NAME_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "JSON_LABELS_PROPERTY_NAME", "Ljava/lang/String;");
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					JNIEnv.SetStaticField (class_ref, JSON_LABELS_PROPERTY_NAME_jfieldId, native_value);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		/// <summary>
		/// The value lives only in the Java class, and this C# type stores no copy of it; reads and
		/// writes always go through JNI.
		/// </summary>
		static IntPtr JSON_MIDROLL_COUNTDOWN_PROPERTY_NAME_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.galrelio.android.videolibrary']/class[@name='SASPlayerDisplayConfig']/field[@name='JSON_MIDROLL_COUNTDOWN_PROPERTY_NAME']"
		[Register ("JSON_MIDROLL_COUNTDOWN_PROPERTY_NAME")]
		public static string JsonMidrollCountdownPropertyName {
			get {
				if (JSON_MIDROLL_COUNTDOWN_PROPERTY_NAME_jfieldId == IntPtr.Zero)
					JSON_MIDROLL_COUNTDOWN_PROPERTY_NAME_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "JSON_MIDROLL_COUNTDOWN_PROPERTY_NAME", "Ljava/lang/String;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, JSON_MIDROLL_COUNTDOWN_PROPERTY_NAME_jfieldId);
				return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (JSON_MIDROLL_COUNTDOWN_PROPERTY_NAME_jfieldId == IntPtr.Zero)
					JSON_MIDROLL_COUNTDOWN_PROPERTY_NAME_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "JSON_MIDROLL_COUNTDOWN_PROPERTY_NAME", "Ljava/lang/String;");
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					JNIEnv.SetStaticField (class_ref, JSON_MIDROLL_COUNTDOWN_PROPERTY_NAME_jfieldId, native_value);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		static IntPtr JSON_POSTROLL_COUNTDOWN_PROPERTY_NAME_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.galrelio.android.videolibrary']/class[@name='SASPlayerDisplayConfig']/field[@name='JSON_POSTROLL_COUNTDOWN_PROPERTY_NAME']"
		[Register ("JSON_POSTROLL_COUNTDOWN_PROPERTY_NAME")]
		public static string JsonPostrollCountdownPropertyName {
			get {
				if (JSON_POSTROLL_COUNTDOWN_PROPERTY_NAME_jfieldId == IntPtr.Zero)
					JSON_POSTROLL_COUNTDOWN_PROPERTY_NAME_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "JSON_POSTROLL_COUNTDOWN_PROPERTY_NAME", "Ljava/lang/String;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, JSON_POSTROLL_COUNTDOWN_PROPERTY_NAME_jfieldId);
				return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (JSON_POSTROLL_COUNTDOWN_PROPERTY_NAME_jfieldId == IntPtr.Zero)
					JSON_POSTROLL_COUNTDOWN_PROPERTY_NAME_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "JSON_POSTROLL_COUNTDOWN_PROPERTY_NAME", "Ljava/lang/String;");
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					JNIEnv.SetStaticField (class_ref, JSON_POSTROLL_COUNTDOWN_PROPERTY_NAME_jfieldId, native_value);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		static IntPtr JSON_PREROLL_COUNTDOWN_PROPERTY_NAME_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.galrelio.android.videolibrary']/class[@name='SASPlayerDisplayConfig']/field[@name='JSON_PREROLL_COUNTDOWN_PROPERTY_NAME']"
		[Register ("JSON_PREROLL_COUNTDOWN_PROPERTY_NAME")]
		public static string JsonPrerollCountdownPropertyName {
			get {
				if (JSON_PREROLL_COUNTDOWN_PROPERTY_NAME_jfieldId == IntPtr.Zero)
					JSON_PREROLL_COUNTDOWN_PROPERTY_NAME_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "JSON_PREROLL_COUNTDOWN_PROPERTY_NAME", "Ljava/lang/String;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, JSON_PREROLL_COUNTDOWN_PROPERTY_NAME_jfieldId);
				return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (JSON_PREROLL_COUNTDOWN_PROPERTY_NAME_jfieldId == IntPtr.Zero)
					JSON_PREROLL_COUNTDOWN_PROPERTY_NAME_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "JSON_PREROLL_COUNTDOWN_PROPERTY_NAME", "Ljava/lang/String;");
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					JNIEnv.SetStaticField (class_ref, JSON_PREROLL_COUNTDOWN_PROPERTY_NAME_jfieldId, native_value);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		/// <summary>
		/// The three message defaults and the two label defaults after them follow the same read
		/// and write steps. Only the field name string passed to GetStaticFieldID differs, so a
		/// wrong name there affects just that one property.
		/// </summary>
		static IntPtr MIDROLL_MESSAGE_DEFAULT_VALUE_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.galrelio.android.videolibrary']/class[@name='SASPlayerDisplayConfig']/field[@name='MIDROLL_MESSAGE_DEFAULT_VALUE']"
		[Register ("MIDROLL_MESSAGE_DEFAULT_VALUE")]
		public static string MidrollMessageDefaultValue {
			get {
				if (MIDROLL_MESSAGE_DEFAULT_VALUE_jfieldId == IntPtr.Zero)
					MIDROLL_MESSAGE_DEFAULT_VALUE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "MIDROLL_MESSAGE_DEFAULT_VALUE", "Ljava/lang/String;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, MIDROLL_MESSAGE_DEFAULT_VALUE_jfieldId);
				return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (MIDROLL_MESSAGE_DEFAULT_VALUE_jfieldId == IntPtr.Zero)
					MIDROLL_MESSAGE_DEFAULT_VALUE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "MIDROLL_MESSAGE_DEFAULT_VALUE", "Ljava/lang/String;");
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					JNIEnv.SetStaticField (class_ref, MIDROLL_MESSAGE_DEFAULT_VALUE_jfieldId, native_value);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		static IntPtr POSTROLL_MESSAGE_DEFAULT_VALUE_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.galrelio.android.videolibrary']/class[@name='SASPlayerDisplayConfig']/field[@name='POSTROLL_MESSAGE_DEFAULT_VALUE']"
		[Register ("POSTROLL_MESSAGE_DEFAULT_VALUE")]
		public static string PostrollMessageDefaultValue {
			get {
				if (POSTROLL_MESSAGE_DEFAULT_VALUE_jfieldId == IntPtr.Zero)
					POSTROLL_MESSAGE_DEFAULT_VALUE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "POSTROLL_MESSAGE_DEFAULT_VALUE", "Ljava/lang/String;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, POSTROLL_MESSAGE_DEFAULT_VALUE_jfieldId);
				return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (POSTROLL_MESSAGE_DEFAULT_VALUE_jfieldId == IntPtr.Zero)
					POSTROLL_MESSAGE_DEFAULT_VALUE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "POSTROLL_MESSAGE_DEFAULT_VALUE", "Ljava/lang/String;");
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					JNIEnv.SetStaticField (class_ref, POSTROLL_MESSAGE_DEFAULT_VALUE_jfieldId, native_value);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		static IntPtr PREROLL_MESSAGE_DEFAULT_VALUE_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.galrelio.android.videolibrary']/class[@name='SASPlayerDisplayConfig']/field[@name='PREROLL_MESSAGE_DEFAULT_VALUE']"
		[Register ("PREROLL_MESSAGE_DEFAULT_VALUE")]
		public static string PrerollMessageDefaultValue {
			get {
				if (PREROLL_MESSAGE_DEFAULT_VALUE_jfieldId == IntPtr.Zero)
					PREROLL_MESSAGE_DEFAULT_VALUE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "PREROLL_MESSAGE_DEFAULT_VALUE", "Ljava/lang/String;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, PREROLL_MESSAGE_DEFAULT_VALUE_jfieldId);
				return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (PREROLL_MESSAGE_DEFAULT_VALUE_jfieldId == IntPtr.Zero)
					PREROLL_MESSAGE_DEFAULT_VALUE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "PREROLL_MESSAGE_DEFAULT_VALUE", "Ljava/lang/String;");
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					JNIEnv.SetStaticField (class_ref, PREROLL_MESSAGE_DEFAULT_VALUE_jfieldId, native_value);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		static IntPtr SKIP_BUTTON_LABEL_DEFAULT_VALUE_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.galrelio.android.videolibrary']/class[@name='SASPlayerDisplayConfig']/field[@name='SKIP_BUTTON_LABEL_DEFAULT_VALUE']"
		[Register ("SKIP_BUTTON_LABEL_DEFAULT_VALUE")]
		public static string SkipButtonLabelDefaultValue {
			get {
				if (SKIP_BUTTON_LABEL_DEFAULT_VALUE_jfieldId == IntPtr.Zero)
					SKIP_BUTTON_LABEL_DEFAULT_VALUE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "SKIP_BUTTON_LABEL_DEFAULT_VALUE", "Ljava/lang/String;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, SKIP_BUTTON_LABEL_DEFAULT_VALUE_jfieldId);
				return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (SKIP_BUTTON_LABEL_DEFAULT_VALUE_jfieldId == IntPtr.Zero)
					SKIP_BUTTON_LABEL_DEFAULT_VALUE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "SKIP_BUTTON_LABEL_DEFAULT_VALUE", "Ljava/lang/String;");
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					JNIEnv.SetStaticField (class_ref, SKIP_BUTTON_LABEL_DEFAULT_VALUE_jfieldId, native_value);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		static IntPtr SKIP_MESSAGE_LABEL_DEFAULT_VALUE_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.galrelio.android.videolibrary']/class[@name='SASPlayerDisplayConfig']/field[@name='SKIP_MESSAGE_LABEL_DEFAULT_VALUE']"
		[Register ("SKIP_MESSAGE_LABEL_DEFAULT_VALUE")]
		public static string SkipMessageLabelDefaultValue {
			get {
				if (SKIP_MESSAGE_LABEL_DEFAULT_VALUE_jfieldId == IntPtr.Zero)
					SKIP_MESSAGE_LABEL_DEFAULT_VALUE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "SKIP_MESSAGE_LABEL_DEFAULT_VALUE", "Ljava/lang/String;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, SKIP_MESSAGE_LABEL_DEFAULT_VALUE_jfieldId);
				return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (SKIP_MESSAGE_LABEL_DEFAULT_VALUE_jfieldId == IntPtr.Zero)
					SKIP_MESSAGE_LABEL_DEFAULT_VALUE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "SKIP_MESSAGE_LABEL_DEFAULT_VALUE", "Ljava/lang/String;");
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					JNIEnv.SetStaticField (class_ref, SKIP_MESSAGE_LABEL_DEFAULT_VALUE_jfieldId, native_value);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		/// <summary>
		/// Instance field IDs are also cached statically, because a JNI field ID belongs to the
		/// class, not to an object; one ID serves every SASPlayerDisplayConfig instance.
		/// </summary>
		static IntPtr infoButtonLabel_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.galrelio.android.videolibrary']/class[@name='SASPlayerDisplayConfig']/field[@name='infoButtonLabel']"
		[Register ("infoButtonLabel")]
		public string InfoButtonLabel {
			// Unlike the static properties, this reads from the Java object behind Handle, so each
			// instance has its own value and the wrapper must have a Java object attached.
			get {
				if (infoButtonLabel_jfieldId == IntPtr.Zero)
					infoButtonLabel_jfieldId = JNIEnv.GetFieldID (class_ref, "infoButtonLabel", "Ljava/lang/String;");
				// Passing Handle rather than class_ref selects this object's copy of the field.
				IntPtr __ret = JNIEnv.GetObjectField (Handle, infoButtonLabel_jfieldId);
				return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (infoButtonLabel_jfieldId == IntPtr.Zero)
					infoButtonLabel_jfieldId = JNIEnv.GetFieldID (class_ref, "infoButtonLabel", "Ljava/lang/String;");
				// As in the static setters, the local reference from NewString is owned here and
				// is deleted in the finally block once the field holds the string.
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					JNIEnv.SetField (Handle, infoButtonLabel_jfieldId, native_value);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		/// <summary>
		/// The remaining instance properties repeat the InfoButtonLabel pattern with a different
		/// Java field name each. Their cache fields are separate, so each name is resolved on its
		/// own first use.
		/// </summary>
		static IntPtr midrollMessageLabel_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.galrelio.android.videolibrary']/class[@name='SASPlayerDisplayConfig']/field[@name='midrollMessageLabel']"
		[Register ("midrollMessageLabel")]
		public string MidrollMessageLabel {
			get {
				if (midrollMessageLabel_jfieldId == IntPtr.Zero)
					midrollMessageLabel_jfieldId = JNIEnv.GetFieldID (class_ref, "midrollMessageLabel", "Ljava/lang/String;");
				IntPtr __ret = JNIEnv.GetObjectField (Handle, midrollMessageLabel_jfieldId);
				return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (midrollMessageLabel_jfieldId == IntPtr.Zero)
					midrollMessageLabel_jfieldId = JNIEnv.GetFieldID (class_ref, "midrollMessageLabel", "Ljava/lang/String;");
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					JNIEnv.SetField (Handle, midrollMessageLabel_jfieldId, native_value);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		static IntPtr postrollMessageLabel_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.galrelio.android.videolibrary']/class[@name='SASPlayerDisplayConfig']/field[@name='postrollMessageLabel']"
		[Register ("postrollMessageLabel")]
		public string PostrollMessageLabel {
			get {
				if (postrollMessageLabel_jfieldId == IntPtr.Zero)
					postrollMessageLabel_jfieldId = JNIEnv.GetFieldID (class_ref, "postrollMessageLabel", "Ljava/lang/String;");
				IntPtr __ret = JNIEnv.GetObjectField (Handle, postrollMessageLabel_jfieldId);
				return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (postrollMessageLabel_jfieldId == IntPtr.Zero)
					postrollMessageLabel_jfieldId = JNIEnv.GetFieldID (class_ref, "postrollMessageLabel", "Ljava/lang/String;");
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					JNIEnv.SetField (Handle, postrollMessageLabel_jfieldId, native_value);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		static IntPtr prerollMessageLabel_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.galrelio.android.videolibrary']/class[@name='SASPlayerDisplayConfig']/field[@name='prerollMessageLabel']"
		[Register ("prerollMessageLabel")]
		public string PrerollMessageLabel {
			get {
				if (prerollMessageLabel_jfieldId == IntPtr.Zero)
					prerollMessageLabel_jfieldId = JNIEnv.GetFieldID (class_ref, "prerollMessageLabel", "Ljava/lang/String;");
				IntPtr __ret = JNIEnv.GetObjectField (Handle, prerollMessageLabel_jfieldId);
				return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (prerollMessageLabel_jfieldId == IntPtr.Zero)
					prerollMessageLabel_jfieldId = JNIEnv.GetFieldID (class_ref, "prerollMessageLabel", "Ljava/lang/String;");
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					JNIEnv.SetField (Handle, prerollMessageLabel_jfieldId, native_value);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		/// <summary>
		/// Because the label is stored only on the Java side, setting SkipButtonLabel and then
		/// reading it back crosses JNI twice, and the Java string is converted again on each read.
		/// </summary>
		static IntPtr skipButtonLabel_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.galrelio.android.videolibrary']/class[@name='SASPlayerDisplayConfig']/field[@name='skipButtonLabel']"
		[Register ("skipButtonLabel")]
		public string SkipButtonLabel {
			get {
				if (skipButtonLabel_jfieldId == IntPtr.Zero)
					skipButtonLabel_jfieldId = JNIEnv.GetFieldID (class_ref, "skipButtonLabel", "Ljava/lang/String;");
				IntPtr __ret = JNIEnv.GetObjectField (Handle, skipButtonLabel_jfieldId);
				return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (skipButtonLabel_jfieldId == IntPtr.Zero)
					skipButtonLabel_jfieldId = JNIEnv.GetFieldID (class_ref, "skipButtonLabel", "Ljava/lang/String;");
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					JNIEnv.SetField (Handle, skipButtonLabel_jfieldId, native_value);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		static IntPtr skipMessageLabel_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.galrelio.android.videolibrary']/class[@name='SASPlayerDisplayConfig']/field[@name='skipMessageLabel']"
		[Register ("skipMessageLabel")]
		public string SkipMessageLabel {
			get {
				if (skipMessageLabel_jfieldId == IntPtr.Zero)
					skipMessageLabel_jfieldId = JNIEnv.GetFieldID (class_ref, "skipMessageLabel", "Ljava/lang/String;");
				IntPtr __ret = JNIEnv.GetObjectField (Handle, skipMessageLabel_jfieldId);
				return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (skipMessageLabel_jfieldId == IntPtr.Zero)
					skipMessageLabel_jfieldId = JNIEnv.GetFieldID (class_ref, "skipMessageLabel", "Ljava/lang/String;");
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					JNIEnv.SetField (Handle, skipMessageLabel_jfieldId, native_value);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		/// <summary>
		/// Holds the Java class reference once FindClass has resolved it. Passing it by ref lets
		/// FindClass store the result on the first call and hand it back directly afterwards.
		/// </summary>
		internal static IntPtr java_class_handle;
		/// <summary>
		/// Every field, constructor and method lookup in this type goes through this property, so
		/// the class name must be the full Java package path with slashes, as JNI expects.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/galrelio/android/videolibrary/SASPlayerDisplayConfig", ref java_class_handle);
			}
		}

		/// <summary>
		/// Marks the Java class that ToJSONString targets with a non-virtual call when the instance
		/// is a managed subclass.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// Equal to GetType() only for instances of this exact class. For a managed subclass the
		/// two differ, and that difference switches ToJSONString to its non-virtual path.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return typeof (SASPlayerDisplayConfig); }
		}

		/// <summary>
		/// Wraps a Java object that already exists instead of creating one. The transfer argument
		/// says whether the wrapper takes over the given reference or leaves it with the caller.
		/// </summary>
		protected SASPlayerDisplayConfig (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Cached method ID of the Java no-argument constructor, used only when constructing this
		/// exact class.
		/// </summary>
		static IntPtr id_ctor;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.galrelio.android.videolibrary']/class[@name='SASPlayerDisplayConfig']/constructor[@name='SASPlayerDisplayConfig' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe SASPlayerDisplayConfig ()
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// The base call created no Java object, so Handle is normally zero here. A non-zero
			// Handle means a Java object is already attached, and the constructor returns instead
			// of creating a second one.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// A managed subclass needs a Java object of the Java type registered for that
				// subclass, not of SASPlayerDisplayConfig, so Java-side calls to overridden
				// methods can reach the C# overrides.
				if (GetType () != typeof (SASPlayerDisplayConfig)) {
					// StartCreateInstance allocates the object, and FinishCreateInstance then runs
					// its "()V" constructor. The split lets SetHandle bind this wrapper before any
					// Java constructor code can call back into managed code.
					SetHandle (
							global::Android.Runtime.JNIEnv.StartCreateInstance (GetType (), "()V", new JValue [0]),
							JniHandleOwnership.TransferLocalRef);
					global::Android.Runtime.JNIEnv.FinishCreateInstance (Handle, "()V", new JValue [0]);
					return;
				}

				// Looked up once, then reused for every later construction of this class.
				if (id_ctor == IntPtr.Zero)
					id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
				SetHandle (
						global::Android.Runtime.JNIEnv.StartCreateInstance (class_ref, id_ctor, new JValue [0]),
						JniHandleOwnership.TransferLocalRef);
				// Runs the Java no-argument constructor on the object just allocated; only after
				// this call is the Java object initialised.
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor, new JValue [0]);
			} finally {
			}
		}

		/// <summary>
		/// Cached delegate for n_ToJSONString, built on first request so the runtime gets the same
		/// instance each time.
		/// </summary>
		static Delegate cb_toJSONString;
#pragma warning disable 0169
		static Delegate GetToJSONStringHandler ()
		{
			// The Func signature must match the native callback: the JNI environment pointer and
			// the Java object in, a Java object reference out.
			if (cb_toJSONString == null)
				cb_toJSONString = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_ToJSONString);
			return cb_toJSONString;
		}

		/// <summary>
		/// Entry point when Java calls toJSONString on an object backed by a managed subclass.
		/// native__this is the Java object, and the return value is a Java string reference.
		/// </summary>
		static IntPtr n_ToJSONString (IntPtr jnienv, IntPtr native__this)
		{
			// DoNotTransfer because the caller still owns native__this; the wrapper must not
			// release it.
			global::Com.Galrelio.Android.Videolibrary.SASPlayerDisplayConfig __this = global::Java.Lang.Object.GetObject<global::Com.Galrelio.Android.Videolibrary.SASPlayerDisplayConfig> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Calls the virtual C# method, so a subclass override runs. The local reference to the
			// new Java string is returned to Java, which takes it over from here.
			return JNIEnv.NewString (__this.ToJSONString ());
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID of toJSONString on this class, cached on the first call.
		/// </summary>
		static IntPtr id_toJSONString;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.galrelio.android.videolibrary']/class[@name='SASPlayerDisplayConfig']/method[@name='toJSONString' and count(parameter)=0]"
		[Register ("toJSONString", "()Ljava/lang/String;", "GetToJSONStringHandler")]
		public virtual unsafe string ToJSONString ()
		{
			if (id_toJSONString == IntPtr.Zero)
				id_toJSONString = JNIEnv.GetMethodID (class_ref, "toJSONString", "()Ljava/lang/String;");
			try {

				// For this exact class, a normal virtual call lets Java pick the implementation.
				// For a subclass, the call is made non-virtually on ThresholdClass so that this
				// class's Java code runs; a virtual call would reach the subclass's Java override
				// and come back into the C# override, so an override that calls
				// base.ToJSONString() would never end. In that branch the method ID is looked up
				// on every call rather than cached.
				if (GetType () == ThresholdType)
					return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_toJSONString), JniHandleOwnership.TransferLocalRef);
				else
					return JNIEnv.GetString (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "toJSONString", "()Ljava/lang/String;")), JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

	}
}
