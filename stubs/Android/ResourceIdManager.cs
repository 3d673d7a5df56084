// Stand-in for the Android host (Mono.Android), which needs the Android workload that this machine lacks.
// Resource.Designer.cs calls this to renumber resource ids at start-up; with no Android host there are
// no ids to renumber, so it does nothing.
namespace Android.Runtime
{
	public static class ResourceIdManager
	{
		public static void UpdateIdValues()
		{
		}
	}
}
