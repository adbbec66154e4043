using System.Collections.Generic;

namespace BrivaRo.Metrics
{
	/// <summary>
	/// One analytics service. MetricsManager hands it the events and transactions whose category is
	/// in its category filter.
	/// </summary>
	public abstract class MetricsModule
	{
		private List<string> m_CategoryFilter;

		public abstract void Init(Dictionary<string, object> lInitParams);

		public abstract void LogEvent(string lCategory, string lName, Dictionary<string, object> lParams);

		public abstract void LogTransaction(string lCategory, string lProductId, decimal lPrice, string lCurrency, string lReceipt, string lSignature);

		public abstract void ApplicationPaused(bool lPausedState);

		public abstract void Dispose();

		/// <summary>
		/// The categories this module receives; with no filter it receives none.
		/// </summary>
		public void SetCategoryFilter(List<string> lCategories)
		{
			m_CategoryFilter = lCategories;
		}

		public bool AcceptsCategory(string lCategory)
		{
			return m_CategoryFilter != null && m_CategoryFilter.Contains(lCategory);
		}
	}
}
