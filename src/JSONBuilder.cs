/*
 * Writes JSON as a stream of text, with one flag shared by every method: writing a value or
 * closing a container sets m_NeedComma, opening one clears it, and Separate reads it to put in a
 * comma. Nothing checks the nesting, so the caller must pair each Begin with its End. Clear
 * empties the text so that the builder can be used again.
 */
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// Writes JSON text into one reused buffer, without building objects first. The caller opens and
/// closes the objects and arrays; commas are put in as needed. Floats always carry a decimal point
/// ("0.0"), so that a reader gives them back as doubles rather than as integers.
/// </summary>
public class JSONBuilder
{
	private StringBuilder m_Text;
	/// <summary>
	/// True after any value or closed container, and false straight after an opening bracket.
	/// </summary>
	private bool m_NeedComma;

	public JSONBuilder(int pCapacity)
	{
		m_Text = new StringBuilder(pCapacity);
	}

	public void Clear()
	{
		m_Text.Length = 0;
		m_NeedComma = false;
	}

	public void BeginObject()
	{
		Separate();
		m_Text.Append('{');
		// The first key inside the object must not be preceded by a comma.
		m_NeedComma = false;
	}

	public void EndObject()
	{
		m_Text.Append('}');
		m_NeedComma = true;
	}

	public void BeginArray(string pKey)
	{
		Key(pKey);
		m_Text.Append('[');
		// Key set the flag, but the array's first element must not be preceded by a comma.
		m_NeedComma = false;
	}

	public void EndArray()
	{
		m_Text.Append(']');
		m_NeedComma = true;
	}

	public void BeginArrayElement()
	{
		// Array elements have no key, so the comma is written here; the flag is then cleared so
		// that a following BeginObject does not add a second one.
		Separate();
		m_NeedComma = false;
	}

	public void EndArrayElement()
	{
		m_NeedComma = true;
	}

	public void AppendValue(string pKey, string pValue)
	{
		Key(pKey);
		if (pValue == null)
		{
			m_Text.Append("null");
		}
		else
		{
			AppendString(pValue);
		}
	}

	public void AppendValue(string pKey, int pValue)
	{
		Key(pKey);
		m_Text.Append(pValue.ToString(CultureInfo.InvariantCulture));
	}

	public void AppendValue(string pKey, float pValue)
	{
		Key(pKey);
		AppendFloat(pValue);
	}

	public void AppendValue(string pKey, bool pValue)
	{
		Key(pKey);
		m_Text.Append(pValue ? "true" : "false");
	}

	/// <summary>
	/// Written as an object {"x":..,"y":..,"z":..}.
	/// </summary>
	public void AppendValue(string pKey, Vector3 pValue)
	{
		Key(pKey);
		m_Text.Append("{\"x\":");
		AppendFloat(pValue.x);
		m_Text.Append(",\"y\":");
		AppendFloat(pValue.y);
		m_Text.Append(",\"z\":");
		AppendFloat(pValue.z);
		m_Text.Append('}');
	}

	public override string ToString()
	{
		return m_Text.ToString();
	}

	private void Separate()
	{
		if (m_NeedComma)
		{
			m_Text.Append(',');
		}
	}

	private void Key(string pKey)
	{
		Separate();
		AppendString(pKey);
		m_Text.Append(':');
		// Set before the value is written, so that the key and its value count as one item.
		m_NeedComma = true;
	}

	private void AppendFloat(float pValue)
	{
		string lText = pValue.ToString("R", CultureInfo.InvariantCulture);
		m_Text.Append(lText);
		// For example, 3f round-trips as "3" and becomes "3.0", while "1.5" and "1E+20" stay as
		// they are. NaN and the infinities contain N or I, so they are left as written.
		if (lText.IndexOfAny(new char[] { '.', 'E', 'N', 'I' }) < 0)
		{
			m_Text.Append(".0");
		}
	}

	private void AppendString(string pValue)
	{
		m_Text.Append('"');
		for (int i = 0; i < pValue.Length; i++)
		{
			char c = pValue[i];
			switch (c)
			{
				case '"': m_Text.Append("\\\""); break;
				case '\\': m_Text.Append("\\\\"); break;
				case '\n': m_Text.Append("\\n"); break;
				case '\r': m_Text.Append("\\r"); break;
				case '\t': m_Text.Append("\\t"); break;
				default:
					if (c < ' ')
					{
						m_Text.Append("\\u").Append(((int)c).ToString("x4"));
					}
					else
					{
						m_Text.Append(c);
					}
					break;
			}
		}
		m_Text.Append('"');
	}
}
