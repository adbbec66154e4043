// Stand-in for UnityEngine.SystemInfo: the machine the program runs on, with no graphics device.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public enum NPOTSupport
	{
		None = 0,
		Restricted = 1,
		Full = 2
	}

	public static class SystemInfo
	{
		public static int systemMemorySize
		{
			get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
		}

		public static int graphicsMemorySize
		{
			get { return 0; }
		}

		public static string graphicsDeviceVersion
		{
			get { return "NULL 1.0 [1.0]"; }
		}

		public static int graphicsShaderLevel
		{
			get { return 0; }
		}

		public static NPOTSupport npotSupport
		{
			get { return NPOTSupport.Full; }
		}

		public static Rendering.GraphicsDeviceType graphicsDeviceType
		{
			get { return Rendering.GraphicsDeviceType.Null; }
		}

		public static string graphicsDeviceName
		{
			get { return "Null Device"; }
		}

		public static string graphicsDeviceVendor
		{
			get { return "None"; }
		}

		public static string operatingSystem
		{
			get { return RuntimeInformation.OSDescription; }
		}

		public static int processorCount
		{
			get { return Environment.ProcessorCount; }
		}

		public static string processorType
		{
			// This stub gives the process architecture name, such as X64, whereas Unity gives the
			// processor's model name.
			get { return RuntimeInformation.ProcessArchitecture.ToString(); }
		}
	}
}

namespace UnityEngine.Rendering
{
	public enum GraphicsDeviceType
	{
		OpenGLES2 = 8,
		OpenGLES3 = 11,
		Null = 4
	}
}
