using System.Collections.Generic;

namespace BrivaRo.Metrics
{
	/// <summary>
	/// Dispatches analytics: every event or transaction goes to each added module whose category
	/// filter holds its category.
	/// </summary>
	public static class MetricsManager
	{
		public enum LoggingMode
		{
			NORMAL,
		}

		private static List<MetricsModule> s_Modules = new List<MetricsModule>();

		/// <summary>
		/// Starts afresh in the given logging mode: the modules added before are disposed of and
		/// dropped.
		/// </summary>
		public static void Init(LoggingMode lMode)
		{
			for (int i = 0; i < s_Modules.Count; i++)
			{
				s_Modules[i].Dispose();
			}
			s_Modules.Clear();
		}

		public static void AddModule(MetricsModule lModule)
		{
			s_Modules.Add(lModule);
		}

		public static void LogEvent(string lCategory, string lName, Dictionary<string, object> lParams)
		{
			for (int i = 0; i < s_Modules.Count; i++)
			{
				if (s_Modules[i].AcceptsCategory(lCategory))
				{
					s_Modules[i].LogEvent(lCategory, lName, lParams);
				}
			}
		}

		public static void LogTransaction(string lCategory, string lProductId, decimal lPrice, string lCurrency, string lReceipt, string lSignature)
		{
			for (int i = 0; i < s_Modules.Count; i++)
			{
				if (s_Modules[i].AcceptsCategory(lCategory))
				{
					s_Modules[i].LogTransaction(lCategory, lProductId, lPrice, lCurrency, lReceipt, lSignature);
				}
			}
		}

		public static void Log(string lMessage)
		{
			UnityEngine.Debug.Log("[Metrics] " + lMessage);
		}
	}
}
