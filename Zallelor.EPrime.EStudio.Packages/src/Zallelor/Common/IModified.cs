namespace Zallelor.Common
{
	/// <summary>
	/// Reports whether an object has changed since its modified flag was last cleared.
	/// </summary>
	public interface IModified
	{
		bool IsModified();
	}
}
