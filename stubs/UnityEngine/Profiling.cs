// Stand-in for UnityEngine.Profiling.Profiler: reports the managed heap of this process.
namespace UnityEngine.Profiling
{
	public static class Profiler
	{
		public static long GetMonoHeapSize()
		{
			return System.GC.GetGCMemoryInfo().HeapSizeBytes;
		}
	}
}
