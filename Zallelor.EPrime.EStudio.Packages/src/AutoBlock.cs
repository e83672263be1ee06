using System;
using System.Collections;
using System.Globalization;

namespace Zallelor.EPrime.EStudio.Packages
{
	public class AutoBlock
	{
		private const string EBASIC_NEW_LINE = "\n";
		private int _initialIndent;
		
		public AutoBlock()
		{
			_initialIndent = 0;
		}

		/// <summary>
		/// Builds the prefix by repetition, so 2 gives eight spaces; zero or a negative count gives
		/// an empty string, which lets BlockCode pass indent - 1 at depth 0.
		/// </summary>
		private string AddIndent(int indent)
		{
			string indentation = string.Empty;
			string level = "    ";

			for (int i = 0; i < indent; i++)
			{
				indentation += level;
			}
			return indentation;
		}

		/// <summary>
		/// The keyword must end the line or be followed by a character that cannot go on a name.
		/// </summary>
		private bool StartsWithKeyword(string line, string keyword)
		{
			// The length check keeps the index in range when the line is exactly the keyword.
			return line.StartsWith(keyword, true, null) && (line.Length == keyword.Length || !(char.IsLetterOrDigit(line[keyword.Length]) || line[keyword.Length] == '_'));
		}

		private bool IsDefine(string line)
		{
			if (line.Length > 0)
			{
				ArrayList defines = new ArrayList();
				defines.Add("#Const");

				foreach (string define in defines)
				{
					if (line.StartsWith(define, true, null))
					{
						return true;
					}
				}
			}
			return false;
		}

		private bool IsStartBlock(string line)
		{
			if (line.Length > 0)
			{
				ArrayList array = new ArrayList();

				array.Add("If");
				array.Add("ElseIf");
				array.Add("Else");
				array.Add("#If");
				array.Add("#ElseIf");
				array.Add("#Else");
				array.Add("Select Case");
				array.Add("Case");
				array.Add("For");
				array.Add("While");
				array.Add("Do");
				array.Add("Type");

				foreach (string str in array)
				{
					// Matching is case-insensitive and takes whole words only, so names sharing a
					// prefix, such as "Format" for "For" or "DoEvents" for "Do", are no block starts.
					if (StartsWithKeyword(line, str) && !line.StartsWith("DoEvents", true, null))
					{
						return true;
					}
				}
			}
			return false;
		}

		private bool IsMiddleBlock(string line)
		{
			if (line.Length > 0)
			{
				ArrayList array = new ArrayList();

				array.Add("Else");
				array.Add("ElseIf");
				array.Add("Case");
				array.Add("#Else");
				array.Add("#ElseIf");
				
				foreach (string str in array)
				{
					if (StartsWithKeyword(line, str))
					{
						return true;
					}
				}
			}
			return false;
		}

		private bool IsEndBlock(string line)
		{
			if (line.Length > 0)
			{
				ArrayList array = new ArrayList();

				array.Add("End If");
				array.Add("#End If");
				array.Add("End Select");
				array.Add("Wend");
				array.Add("Loop");
				array.Add("Next");
				array.Add("End Type");

				foreach (string str in array)
				{
					if (StartsWithKeyword(line, str))
					{
						return true;
					}
				}
			}

			return false;
		}

		private bool IsLabel(string line)
		{
			// Any line ending in a colon counts, and BlockCode writes it at column zero.
			if ((line.Length > 0) && (line.EndsWith(":", true, null)))
			{
				return true;
			}
			return false;
		}

		private bool IsStartComment(string line)
		{
			if ((line.Length > 0) && (line.Trim().StartsWith("/*", true, null)))
			{
				return true;
			}
			return false;
		}

		private bool IsEndComment(string line)
		{
			if ((line.Length > 0) && (line.Trim().EndsWith("*/", true, null)))
			{
				return true;
			}
			return false;
		}

		private bool IsSingleLineIf(string line)
		{
			
			// The test is a plain prefix; a line ending in Then or in a continuation underscore
			// opens a multi-line If, so only an If with its statement on the same line returns
			// true.
			if ((line.Length > 0) && (line.Trim().ToLower(CultureInfo.InvariantCulture).StartsWith("if", true, null)))
			{
				if (line.Trim().ToLower(CultureInfo.InvariantCulture).EndsWith("then", true, null))
				{
					return false;
				}
				if (line.Trim().ToLower(CultureInfo.InvariantCulture).EndsWith("_", true, null))
				{
					// multi line if
					return false;
				}
				return true;
			}
			return false;
		}

		public string BlockCode(string code)
		{
			string retVal = string.Empty;
			string[] separators = {EBASIC_NEW_LINE};
			string[] lines = code.Split(separators, StringSplitOptions.None);
			int indent = _initialIndent; //open block by default (e.g. within an Autorun script)
			bool inCommentBlock = false;
        
			foreach (string line in lines)
			{
				// trim() will remove '\r' 
				string trimmedLine = line.Trim();
            
				// While a comment block is open, keywords are not checked, so they cannot change
				// the depth.
				if (inCommentBlock)
				{
					// but keep looking for end of comment block
					if (IsEndComment(trimmedLine))
					{
						inCommentBlock = false;
					}

					retVal += AddIndent(indent);
					retVal += trimmedLine;
					retVal += EBASIC_NEW_LINE;

				}
				else if (IsSingleLineIf(trimmedLine))
				{
					retVal += AddIndent(indent);
					retVal += trimmedLine;
					retVal += EBASIC_NEW_LINE;
				}
				else if (IsStartComment(trimmedLine))
				{
					inCommentBlock = true;
					retVal += AddIndent(indent);
					retVal += trimmedLine;
					retVal += EBASIC_NEW_LINE;
				}
				else if (IsEndComment(trimmedLine))
				{
					inCommentBlock = false;
					retVal += AddIndent(indent);
					retVal += trimmedLine;
					retVal += EBASIC_NEW_LINE;
				}		

				else if(IsLabel(trimmedLine))
				{
					retVal += trimmedLine;
					retVal += EBASIC_NEW_LINE;
					// After a label the depth is set to 1, whatever it was before.
					indent = 1;
				}
				else if (IsMiddleBlock(trimmedLine))
				{
					// Middle keywords line up with their opener: after Select Case x the depth is
					// 1, so Case 1 is written at depth 0 and its statements at depth 1.
					retVal += AddIndent(indent - 1);
					retVal += trimmedLine;
					retVal += EBASIC_NEW_LINE;
				}
				else if (IsDefine(trimmedLine))
				{
					retVal += trimmedLine;
					retVal += EBASIC_NEW_LINE;
				}
				else if (IsStartBlock(trimmedLine))
				{
					retVal += AddIndent(indent);
					retVal += trimmedLine;
					retVal += EBASIC_NEW_LINE;
					indent++;
				}
				else if (IsEndBlock(trimmedLine))
				{
					// The depth stops at zero, so an extra End If leaves the lines after it flush
					// left.
					indent--;

					if (indent < 1)
					{
						indent = 0;
					}
                    
					retVal += AddIndent(indent);
					retVal += trimmedLine;
					retVal += EBASIC_NEW_LINE;
				}
				else
				{
					retVal += AddIndent(indent);
					retVal += trimmedLine;
					retVal += EBASIC_NEW_LINE;
				}
			}
			// TrimEnd with an empty array strips trailing white space, so "If a Then\nx = 1\nEnd
			// If\n\n" becomes "If a Then\n    x = 1\nEnd If\n".
			retVal = retVal.TrimEnd(new char[] {});
			retVal += EBASIC_NEW_LINE; // end the program with a newline
			return retVal;
		}

		public int InitialIndent
		{
			get 
			{
				return _initialIndent;
			}

			set
			{
				_initialIndent = value;
			}
		}		
	}
}
