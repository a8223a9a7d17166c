/*
 * A string-keyed dictionary of loosely typed values. Its getters return the given default for a
 * missing key, and SetValue adds a key or overwrites the existing value.
 */
using System;
using System.Collections.Generic;

using Obmevel.Graphics;


namespace Obmevel.Report
{
	internal class PropertyCollection : Dictionary<string, object>
	{
		/// <summary>
		/// A null key throws. A key that is present but holds null returns null, not the default.
		/// </summary>
		public object GetValue(string key, object defaultValue)
		{
			if(key == null) { throw new ArgumentNullException("key"); }
			if (ContainsKey(key)) { return this[key]; }
			else { return defaultValue; }
		}
		public string GetValue(string key, string defaultValue) { return (string) GetValue(key, (object) defaultValue); }
		/// <summary>
		/// The typed overloads cast the stored object, so a mismatched type throws. An int stored
		/// under a key and read with a float default fails to unbox, and a stored null read as int
		/// or float throws.
		/// </summary>
		public int GetValue(string key, int defaultValue) { return (int) GetValue(key, (object) defaultValue); }
		public float GetValue(string key, float defaultValue) { return (float) GetValue(key, (object) defaultValue); }
		public bool GetValue(string key, bool defaultValue) { return (bool) GetValue(key, (object) defaultValue); }
		public Color GetValue(string key, Color defaultValue) { return (Color) GetValue(key, (object) defaultValue); }
		public T GetValue<T>(string key, T defaultValue) { return (T) GetValue(key, (object) defaultValue); }

		/// <summary>
		/// Unlike Add, an existing key is replaced instead of throwing.
		/// </summary>
		public void SetValue(string key, object value)
		{
			if (key == null) { throw new ArgumentNullException("key"); }
			if (ContainsKey(key)) { this[key] = value; }
			else { this.Add(key, value); }
		}
		public void SetValue(string key, string value) { SetValue(key, (object) value); }
		public void SetValue(string key, int value) { SetValue(key, (object) value); }
		public void SetValue(string key, float value) { SetValue(key, (object) value); }
		public void SetValue(string key, bool value) { SetValue(key, (object) value); }
		public void SetValue(string key, Color value) { SetValue(key, (object) value); }
	}
}
