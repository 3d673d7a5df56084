// Stand-in for the Android host's generated resource designer base class, which the Android build
// tasks write; with no Android workload here it is empty, as the library declares no resources.
namespace _Microsoft.Android.Resource.Designer
{
	public class Resource
	{
	}
}
