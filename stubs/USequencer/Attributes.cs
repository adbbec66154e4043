// Stand-in for uSequencer's attributes that name an event in its editor menus.
using System;

namespace WellFired
{
	[AttributeUsage(AttributeTargets.Class)]
	public class USequencerEventAttribute : Attribute
	{
		public USequencerEventAttribute(string pEventPath)
		{
			EventPath = pEventPath;
		}

		public string EventPath { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class USequencerFriendlyNameAttribute : Attribute
	{
		public USequencerFriendlyNameAttribute(string pFriendlyName)
		{
			FriendlyName = pFriendlyName;
		}

		public string FriendlyName { get; private set; }
	}
}
