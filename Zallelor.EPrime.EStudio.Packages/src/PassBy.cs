namespace Zallelor.EPrime.EStudio.Packages
{
	/// <summary> Describes how a parameter is passed to a procedure (routine) </summary>
	public enum PassBy : int
	{
		/// <summary>
		/// Ref is 0, so an unset PassBy value means by reference.
		/// </summary>
		Ref = 0, // pass by reference - default
		Val = 1  // pass by value - copy (works for primitives)
	}
}
