/*
 * Declares a billing demo that inherits NPDisabledFeatureDemo and adds no members.
 */
namespace VoxelBusters.NativePlugins.Demo
{
	public class BillingDemo : NPDisabledFeatureDemo
	{
	}
}
