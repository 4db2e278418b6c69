namespace mivaVel.Resources
{
	/// <summary>
	/// Base for the platform resource framework that ResourceHelper forwards to.
	/// </summary>
	public abstract class ResourceFrameworkBase
	{
		public abstract System.Uri GetResourceUri(string resourcePath);
	}
}
