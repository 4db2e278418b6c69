using System;
using System.Collections.Concurrent;
using System.Management;
using System.Windows;

namespace mivaVel.Resources
{
	/// <summary>
	/// The WPF version of the resource framework.
	/// </summary>
	internal sealed class ResourceFrameworkWPF : ResourceFrameworkBase
	{
		#region Overrides

		public override System.Uri GetResourceUri(string resourcePath)
		{
			// resourcePath is appended unchanged under this assembly's Resources folder.
			return new Uri("pack://application:,,,/mivaVel;component/Resources/" + resourcePath, UriKind.Absolute);
		}

		#endregion
	}
}
