// Stand-in for UnityEngine (the Unity engine is not here): WWWForm, a form posted as
// application/x-www-form-urlencoded (fields in the order added, UTF-8, spaces as '+').
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		private readonly List<KeyValuePair<string, byte[]>> m_fields = new List<KeyValuePair<string, byte[]>>();

		public WWWForm()
		{
		}

		// A null value throws, as Unity's Encoding.GetBytes(null) does.
		public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }

		public void AddField(string fieldName, string value, Encoding e)
		{
			if (value == null) throw new ArgumentNullException("s");
			m_fields.Add(new KeyValuePair<string, byte[]>(fieldName, e.GetBytes(value)));
		}

		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)); }

		public void AddBinaryData(string fieldName, byte[] contents)
		{
			m_fields.Add(new KeyValuePair<string, byte[]>(fieldName, contents ?? new byte[0]));
		}

		public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) { AddBinaryData(fieldName, contents); }

		// A new table each time; the caller may add to it.
		public Hashtable headers
		{
			get
			{
				Hashtable h = new Hashtable();
				h["Content-Type"] = "application/x-www-form-urlencoded";
				return h;
			}
		}

		public byte[] data
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				foreach (KeyValuePair<string, byte[]> entry in m_fields)
				{
					if (sb.Length > 0) sb.Append('&');
					sb.Append(WebUtility.UrlEncode(entry.Key));
					sb.Append('=');
					sb.Append(Encoding.ASCII.GetString(WebUtility.UrlEncodeToBytes(entry.Value, 0, entry.Value.Length)));
				}
				return Encoding.ASCII.GetBytes(sb.ToString());
			}
		}
	}
}
