/*
 * Routes Unity log calls to MoonBug, optionally prefixing every formatted message with a bracketed
 * tag. The tag setter builds the prefix once, so each log call only concatenates it. LogToConsole
 * is passed along with every call.
 */
using UnityEngine;
using System;



public class MoonBugLogHandler : ILogHandler
{
	private String m_FormattedTag = null;
	private String m_RawTag = null;
	private bool m_UseTag = false;


	public MoonBugLogHandler(String lTag = null, bool lLogToConsole = false)
	{
		Tag = lTag;
		LogToConsole = lLogToConsole;
	}

	#region ILogHandler implementation

	public string Tag
	{
		// A null or empty value turns tagging off, while a value of AI becomes the prefix "[AI] ".
		set
		{
			m_RawTag = value;
			if (string.IsNullOrEmpty(m_RawTag))
			{
				m_FormattedTag = null;
				m_UseTag = false;
			}
			else
			{
				m_FormattedTag = String.Format("[{0}] ", m_RawTag);
				m_UseTag = true;
			}
		}
		get { return m_RawTag; }
	}

	public bool LogToConsole
	{
		get;
		set;
	}

	public void LogFormat(LogType logType, UnityEngine.Object context, string format, params object[] args)
	{
		string message = null;
		try
		{
			message = String.Format(format, args);
		}
		catch (FormatException e)
		{
			// A bad format string is reported on its own and the raw format text is logged
			// instead, so the message is still recorded.
			Debug.LogException(new FormatException("Format Exception with message: " + format, e));
			message = format; // fallback to format string
		}

		if (m_UseTag)
		{
			message = m_FormattedTag + message;
		}

		switch (logType)
		{
			case LogType.Log:
				{
					MoonBug.Log(message, LogToConsole);
				}
				break;
			case LogType.Warning:
				{
					MoonBug.LogWarning(message, LogToConsole);
				}
				break;
			case LogType.Error:
				{
					MoonBug.LogError(message, LogToConsole);
				}
				break;
			case LogType.Exception:
				{
					MoonBug.LogException(new Exception(message), LogToConsole);
				}
				break;
			// Asserts go out as errors, and exceptions are rewrapped in a new Exception that
			// carries only the message text.
			case LogType.Assert:
				{
					MoonBug.LogError(message, LogToConsole);
				}
				break;
			default:
				break;
		}
	}

	public void LogException(Exception exception, UnityEngine.Object context)
	{
		MoonBug.LogException(exception, LogToConsole);
	}
	#endregion
}
