// Stand-in for UnityEngine.Debug and its logger (ILogHandler, ILogger, LogType): messages go to the
// console and to EngineLoop.Logs.
using System;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public interface ILogHandler
	{
		void LogFormat(LogType logType, Object context, string format, params object[] args);

		void LogException(Exception exception, Object context);
	}

	public interface ILogger : ILogHandler
	{
		ILogHandler logHandler { get; set; }
	}

	/// <summary>The engine's default logger: writes to the console and to EngineLoop.Logs.</summary>
	public class Logger : ILogger
	{
		public ILogHandler logHandler { get; set; }

		public Logger(ILogHandler pLogHandler)
		{
			logHandler = pLogHandler;
		}

		public void LogFormat(LogType pLogType, Object pContext, string pFormat, params object[] pArgs)
		{
			logHandler.LogFormat(pLogType, pContext, pFormat, pArgs);
		}

		public void LogException(Exception pException, Object pContext)
		{
			logHandler.LogException(pException, pContext);
		}
	}

	internal class ConsoleLogHandler : ILogHandler
	{
		/// <summary>
		/// The context object is ignored in this stub, while Unity uses it to select that object
		/// when the message is clicked in the console.
		/// </summary>
		public void LogFormat(LogType pLogType, Object pContext, string pFormat, params object[] pArgs)
		{
			string lMessage = pArgs == null || pArgs.Length == 0 ? pFormat : string.Format(pFormat, pArgs);
			EngineLoop.AddLog(pLogType, lMessage);
			Console.WriteLine(pLogType == LogType.Log ? lMessage : pLogType + ": " + lMessage);
		}

		public void LogException(Exception pException, Object pContext)
		{
			EngineLoop.AddLog(LogType.Exception, pException.ToString());
			Console.WriteLine("Exception: " + pException);
		}
	}

	public static class Debug
	{
		static readonly ILogger s_Logger = new Logger(new ConsoleLogHandler());

		public static ILogger unityLogger
		{
			get { return s_Logger; }
		}

		static string Text(object pMessage)
		{
			return pMessage == null ? "Null" : pMessage.ToString();
		}

		public static void Log(object pMessage)
		{
			s_Logger.LogFormat(LogType.Log, null, "{0}", Text(pMessage));
		}

		public static void Log(object pMessage, Object pContext)
		{
			s_Logger.LogFormat(LogType.Log, pContext, "{0}", Text(pMessage));
		}

		public static void LogWarning(object pMessage)
		{
			s_Logger.LogFormat(LogType.Warning, null, "{0}", Text(pMessage));
		}

		public static void LogWarning(object pMessage, Object pContext)
		{
			s_Logger.LogFormat(LogType.Warning, pContext, "{0}", Text(pMessage));
		}

		public static void LogError(object pMessage)
		{
			s_Logger.LogFormat(LogType.Error, null, "{0}", Text(pMessage));
		}

		public static void LogError(object pMessage, Object pContext)
		{
			s_Logger.LogFormat(LogType.Error, pContext, "{0}", Text(pMessage));
		}

		public static void LogFormat(string pFormat, params object[] pArgs)
		{
			s_Logger.LogFormat(LogType.Log, null, pFormat, pArgs);
		}

		public static void LogException(Exception pException)
		{
			s_Logger.LogException(pException, null);
		}

		public static void LogException(Exception pException, Object pContext)
		{
			s_Logger.LogException(pException, pContext);
		}

		/// <summary>
		/// Does nothing in this stub, while in Unity it pauses the editor.
		/// </summary>
		public static void Break()
		{
		}
	}
}
