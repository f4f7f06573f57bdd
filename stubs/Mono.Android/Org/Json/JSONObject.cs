// Stand-in for Android's org.json.JSONObject: named values (strings, nested objects) written out as JSON.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using Android.Runtime;

namespace Org.Json
{
	[Register ("org/json/JSONObject", DoNotGenerateAcw = true)]
	public class JSONObject : Java.Lang.Object
	{
		readonly OrderedDictionary<string, object> values = new OrderedDictionary<string, object> ();

		public JSONObject () { }

		// As in Java, a null value removes the name.
		public virtual JSONObject Put (string name, string value)
		{
			return PutValue (name, value);
		}

		public virtual JSONObject Put (string name, Java.Lang.Object value)
		{
			return PutValue (name, value);
		}

		JSONObject PutValue (string name, object value)
		{
			if (name == null)
				throw new Java.Lang.Exception ("org.json.JSONException: Names must be non-null");
			if (value == null)
				values.Remove (name);
			else
				values [name] = value;
			return this;
		}

		public override string ToString ()
		{
			var stream = new MemoryStream ();
			using (var writer = new Utf8JsonWriter (stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				Write (writer);
			return Encoding.UTF8.GetString (stream.ToArray ());
		}

		void Write (Utf8JsonWriter writer)
		{
			writer.WriteStartObject ();
			// Anything but a nested JSONObject is written as a string of its ToString(), so a
			// wrapped 5 comes out as "5", where Android writes numbers and booleans unquoted.
			foreach (KeyValuePair<string, object> pair in values) {
				writer.WritePropertyName (pair.Key);
				JSONObject nested = pair.Value as JSONObject;
				if (nested != null)
					nested.Write (writer);
				else
					writer.WriteStringValue (pair.Value.ToString ());
			}
			writer.WriteEndObject ();
		}
	}
}
