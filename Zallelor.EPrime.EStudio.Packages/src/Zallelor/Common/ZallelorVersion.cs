using System;

namespace Zallelor.Common
{
	/// <summary>
	/// A four-part version number (Major.Minor.Build.Revision) that tracks its own changes.
	/// </summary>
	[Serializable]
	public class ZallelorVersion : ISetModifiedFlag, IModified
	{
		public enum CompareLevel
		{
			Major,
			Minor,
			Build,
			Revision
		}

		public enum CompareStatus
		{
			Less,
			Equal,
			Greater
		}

		private int _major;
		private int _minor;
		private int _build;
		private int _revision;
		private bool _modified;

		public int Major
		{
			get { return _major; }
			set { SetPart(ref _major, value); }
		}

		public int Minor
		{
			get { return _minor; }
			set { SetPart(ref _minor, value); }
		}

		public int Build
		{
			get { return _build; }
			set { SetPart(ref _build, value); }
		}

		public int Revision
		{
			get { return _revision; }
			set { SetPart(ref _revision, value); }
		}

		private void SetPart(ref int part, int value)
		{
			if (part != value)
			{
				part = value;
				SetModifiedFlag(true);
			}
		}

		/// <summary>
		/// Compares this version with other, part by part from Major down to level; Greater means
		/// this version is the higher one.
		/// </summary>
		public CompareStatus Compare(ZallelorVersion other, CompareLevel level)
		{
			int[] mine = { _major, _minor, _build, _revision };
			int[] theirs = { other._major, other._minor, other._build, other._revision };
			for (int i = 0; i <= (int)level; i++)
			{
				if (mine[i] != theirs[i])
				{
					return mine[i] > theirs[i] ? CompareStatus.Greater : CompareStatus.Less;
				}
			}
			return CompareStatus.Equal;
		}

		public bool IsModified()
		{
			return _modified;
		}

		public void SetModifiedFlag(bool modified)
		{
			_modified = modified;
		}
	}
}
