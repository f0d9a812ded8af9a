// Stand-in for UnityEngine (the Unity engine is not here): TextAsset, a text file of the project. The host
// makes them with the text it loads (new TextAsset(text) or new TextAsset(name, text)).
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		private readonly string m_text;

		public TextAsset() : this("")
		{
		}

		public TextAsset(string text)
		{
			m_text = text ?? "";
		}

		public TextAsset(string name, string text) : this(text)
		{
			this.name = name;
		}

		public string text { get { return m_text; } }
		public byte[] bytes { get { return Encoding.UTF8.GetBytes(m_text); } }

		public override string ToString() { return m_text; }
	}
}
