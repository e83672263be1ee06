/*
 * Defines an internal Package subtype whose only own member is an empty parameterless constructor.
 */
namespace Zallelor.EPrime.EStudio.Packages
{
	internal class PackageCertified : Package
	{
		public PackageCertified()
		{
		}
	}
}
