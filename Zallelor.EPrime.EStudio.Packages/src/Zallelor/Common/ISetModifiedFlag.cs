namespace Zallelor.Common
{
	/// <summary>
	/// Sets or clears an object's modified flag, e.g. cleared after loading or saving.
	/// </summary>
	public interface ISetModifiedFlag
	{
		void SetModifiedFlag(bool modified);
	}
}
