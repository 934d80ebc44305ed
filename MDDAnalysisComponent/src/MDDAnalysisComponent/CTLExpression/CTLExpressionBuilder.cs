/*
 * Parses a CTL formula string recursively into a tree of Expression nodes, for either an ordinary
 * or a coloured Petri net. Build tries, in this order, a top-level binary Boolean operator, a
 * fully enclosing pair of brackets, a leading negation, a temporal operator and finally an atomic
 * comparison, calling itself on each substring. Atomic comparisons resolve place names against the
 * net through FindPlace or FindColouredPlace, which may show a message box or a selection dialog.
 * Any part that cannot be parsed makes Build throw a PNSyntaxErrorException.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;

using System.Windows.Forms;

using PetriNetBase;
using PetriNetBase.PNException;
using PetriNetBase.CPN;
using PetriNetBase.CPN.Binding;

using MDDAnalysisComponent.Garvevex.OperationData.ModelChecking;

namespace MDDAnalysisComponent.CTLExpression
{
    public static class CTLExpressionBuilder
	{
		/// <summary>
		/// '&amp;' and '|' are searched before '→', so a split on them happens first and they
		/// become the higher node in the tree.
		/// </summary>
		static char[] binaryBoolOperators = new char[] { '&', '|' };
		static char[] lowPriBoolOperators = new char[] { '→' };

		static char[] relationSigns = new char[] { '>', '<', '=' };

		/// <summary>
		/// Separates a coloured place name from a token description, as in place:token.
		/// </summary>
		static char[] cplaceTokenSeparator = new char[] { ':' };

		/// <summary>
		/// The function builds a hierarchical expression for the CTL expression 
		/// given in string 'str', and using the given PetriNet pn to search for
		/// places appearing in the CTL expression.
		/// If the parameter 'coloured' is true, the parsing of the CTL expression
		/// is done to be conform with a CPN.
		/// </summary>
		/// <param name="str">The CTL expression to be analysed</param>
		/// <param name="pn">The Petri Net on which the CTL analysis is to be done</param>
		/// <param name="coloured">If the Petri Net is a CPN or not, hence the target formalism of CTL analysis</param>
		/// <returns>The top node of the generated expression tree</returns>
		public static Expression Build(string str, PetriNet pn, IModelChecking mChecking, bool coloured = false)
		{
			Expression expr = null;

			str = str.Trim();

			// Both implication spellings become the single character '→', so the operator search
			// treats it as one char and index + 1 is the start of the right operand.
			str = str.Replace("=>", "→");
			str = str.Replace("->", "→");
			// Splitting at the first top-level operator makes chains right-associative: 'a & b |
			// c' becomes a & (b | c). Since '&' and '|' are found before '→', 'a → b & c' becomes
			// (a → b) & c.
			int index = FindBinaryBoolOperatorOnOuterBracketLevel(str);

			if (index >= 0)
			{
				if (str[index] == '→')
				{
					// An implication A → B is built as !A | B.
					expr = new BoolOperator('|')
					{
						Op1 = new Negate(mChecking)
						{
							Op = Build(str.Substring(0, index), pn, mChecking, coloured)
						},
						Op2 = Build(str.Substring(index + 1, str.Length - (index + 1)), pn, mChecking, coloured)
					};
				}
				else
				{
					expr = new BoolOperator(str[index])
					{
						Op1 = Build(str.Substring(0, index), pn, mChecking, coloured),
						Op2 = Build(str.Substring(index + 1, str.Length - (index + 1)), pn, mChecking, coloured)
					};
				}
			}
			else if (str.Length >= 2 && str[0] == '(' && str[str.Length - 1] == ')')
			{
				// Counts depth from just inside the first bracket. If it drops to 0 before the
				// last character, as in '(a) (b)', the outer brackets do not enclose the whole
				// string, expr stays null and a syntax error follows.
				int bracketLevel = 1;
				for (int i = 1; i < str.Length - 1; ++i)
				{
					if (str[i] == '(') 
						++bracketLevel;
					else if (str[i] == ')') 
						--bracketLevel;
					if (bracketLevel == 0) 
						break;
				}
				if (bracketLevel > 0)
					expr = Build(str.Substring(1, str.Length - 2), pn, mChecking, coloured);
			}
			else if (str.Length >= 2 && str[0] == '!')
			{
				expr = new Negate(mChecking)
				{
					Op = Build(str.Substring(1, str.Length - 1), pn, mChecking, coloured)
				};
			}
			else
			{
				// A temporal form needs a path quantifier A or E, an operator letter, and '(' at
				// index 2, as in 'AG(p>0)'.
				if (str.Length >= 4 &&
					(str[0] == 'A' || str[0] == 'E') &&
					(str[2] == '('))
				{
					if (str[1] == 'U' || str[1] == 'W' || str[1] == 'R')
					{
						// Masking depth above 1 hides separators inside nested brackets, so only
						// this formula's own ' u ', ' w ' or ' r ' is found, tried in that order
						// and case-insensitively.
						string s = MaskInnerBracketLevels(str, 1);
						int index2 = s.IndexOf(" u ", StringComparison.InvariantCultureIgnoreCase);
						if (index2 == -1)
							index2 = s.IndexOf(" w ", StringComparison.InvariantCultureIgnoreCase);
						if (index2 == -1)
							index2 = s.IndexOf(" r ", StringComparison.InvariantCultureIgnoreCase);
						// Example 'AU(p>0 u q=1)': index2 is 6, so the first operand is
						// Substring(3, 3) = 'p>0'. The second starts at 8 and stops before the
						// closing bracket, giving ' q=1', which the recursive Build trims.
						expr = new TemporalU(str[0], str[1], mChecking)
						{
							StateExpr1 = Build(str.Substring(3, index2 - 3), pn, mChecking, coloured),
							StateExpr2 = Build(str.Substring(index2 + 2, str.Length - (index2 + 2) - 1), pn, mChecking, coloured)
						};
					}
					else
					{
						// Other operators keep their two-letter prefix such as 'AG', and the
						// remainder, brackets included, is parsed as the state expression.
						expr = new Temporal(str.Substring(0, 2), mChecking)
						{
							StateExpr = Build(str.Substring(2, str.Length - 2), pn, mChecking, coloured)
						};
					}
				}
				else
				{
					if (!coloured)
						expr = BuildAtomicExpr(str, pn, mChecking);
					else
						expr = BuildColouredAtomicExpr(str, pn, mChecking);
				}
			}

			if (expr == null)
				throw new PNSyntaxErrorException(-1, "Unable to parse the following part of the given CTL expression: " + str);

			return expr;
		}

		/// <summary>
		/// Returns null instead of throwing, so the null check in Build reports the syntax error.
		/// </summary>
		static Expression BuildAtomicExpr(string str, PetriNet pn, IModelChecking mChecking)
		{
			// 'false' is modelled as the negation of the TRUE atom, whose place is null.
			if (str.Trim().ToLowerInvariant() == "true")
				return new AtomicExpression(null, OperatorType.TRUE, 0, mChecking)
				{
					ExprString = str
				};
			else if (str.Trim().ToLowerInvariant() == "false")
				return new Negate(mChecking) 
				{ 
					Op = new AtomicExpression(null, OperatorType.TRUE, 0, mChecking) 
					{ 
						ExprString = "true" 
					} 
				};

			// Translate the unicode characters to the corresponding grapheme 
			// combinations, thus making it possible to handle them the same way.
			// (E.g. both '≥' and '>=' will be translated to '>=')
			str = str.Replace("!=", "<>");
			str = str.Replace("≠", "<>");
			str = str.Replace("≥", ">=");
			str = str.Replace("≤", "<=");

			// Finds the first of '>', '<' or '='. If the next char is one too, the sign is two
			// chars long, such as '>=' or '<>'. A pair such as '==' is read as one sign and later
			// maps to Unknown.
			int firstRelSignIndex = 0;
			int relSignLength = 0;
			for (; firstRelSignIndex < str.Length; ++firstRelSignIndex)
			{
				if (relationSigns.Contains(str[firstRelSignIndex]))
				{
					if (firstRelSignIndex + 1 < str.Length && relationSigns.Contains(str[firstRelSignIndex + 1]))
					{
						relSignLength = 2;
						break;
					}

					relSignLength = 1;
					break;
				}
			}

			// No relation sign at all means the text is not a comparison.
			if (relSignLength <= 0) return null;

			string operand1 = str.Substring(0, firstRelSignIndex).Trim();
			string operand2 = str.Substring(firstRelSignIndex + relSignLength, str.Length - (firstRelSignIndex + relSignLength)).Trim();

			int constant;
			Place place;

			bool result = false;
			bool isFlipped = false;
			// Whichever side parses as an integer is the constant and the other side names the
			// place. The left side is tried first, so '3 < 5' takes 3 as the constant and searches
			// for a place named '5'.
			if (result = int.TryParse(operand1, out constant))
			{
				place = FindPlace(operand2, pn);
				isFlipped = true;
			}
			else
			{
				result = int.TryParse(operand2, out constant);
				place = FindPlace(operand1, pn);
			}

			if (result)
			{
				OperatorType oper;
				switch (str.Substring(firstRelSignIndex, relSignLength))
				{
					case ">": oper = OperatorType.gt; break;
					case "<": oper = OperatorType.lt; break;
					case "=": oper = OperatorType.eq; break;
					case ">=": oper = OperatorType.ge; break;
					case "<=": oper = OperatorType.le; break;
					case "<>": oper = OperatorType.neq; break;
					default: oper = OperatorType.Unknown; break;
				}
				// With the constant on the left the relation is mirrored, so '3 < p' becomes p >
				// 3; eq and neq stay as they are.
				if (isFlipped)
					oper = ReverseOperator(oper);

				if (oper == OperatorType.Unknown || place == null) return null;
				return new AtomicExpression(place, oper, constant, mChecking) { ExprString = str };
			}
			return null;
		}

		/// <summary>
		/// Coloured counterpart of BuildAtomicExpr. The place side may carry a token description
		/// after ':', which is parsed and passed to ColouredAtomicExpression together with the
		/// place.
		/// </summary>
		static Expression BuildColouredAtomicExpr(string str, PetriNet pn, IModelChecking mChecking)
		{
			if (str.Trim().ToLowerInvariant() == "true")
				return new ColouredAtomicExpression(null, null, OperatorType.TRUE, 0, mChecking)
				{
					ExprString = str
				};
			else if (str.Trim().ToLowerInvariant() == "false")
				return new Negate(mChecking) 
				{ 
					Op = new ColouredAtomicExpression(null, null, OperatorType.TRUE, 0, mChecking) 
					{ 
						ExprString = str 
					} 
				};

			// Translate the unicode characters to the corresponding grapheme 
			// combinations, thus making it possible to handle them the same way.
			// (E.g. both '≥' and '>=' will be translated to '>=')
			str = str.Replace("!=", "<>");
			str = str.Replace("≠", "<>");
			str = str.Replace("≥", ">=");
			str = str.Replace("≤", "<=");

			int firstRelSignIndex = 0;
			int relSignLength = 0;
			for (; firstRelSignIndex < str.Length; ++firstRelSignIndex)
			{
				if (relationSigns.Contains(str[firstRelSignIndex]))
				{
					if (firstRelSignIndex + 1 < str.Length && relationSigns.Contains(str[firstRelSignIndex + 1]))
					{
						relSignLength = 2;
						break;
					}

					relSignLength = 1;
					break;
				}
			}

			if (relSignLength <= 0) return null;

			string operand1 = str.Substring(0, firstRelSignIndex).Trim();
			string operand2 = str.Substring(firstRelSignIndex + relSignLength, str.Length - (firstRelSignIndex + relSignLength)).Trim();

			int constant;
			ColouredPlace place = null;
			ColouredDescartesToken token = null;

			bool result = false;
			bool isFlipped = false;
			if (result = int.TryParse(operand1, out constant))
			{
				// The place lookup runs only when a constant was found, and a failed lookup also
				// fails the whole atom.
				result = result && FindColouredPlace(operand2, pn, out place, out token);
				isFlipped = true;
			}
			else
			{
				result = int.TryParse(operand2, out constant);
				result = result && FindColouredPlace(operand1, pn, out place, out token);
			}

			if (result)
			{
				OperatorType oper;
				switch (str.Substring(firstRelSignIndex, relSignLength))
				{
					case ">": oper = OperatorType.gt; break;
					case "<": oper = OperatorType.lt; break;
					case "=": oper = OperatorType.eq; break;
					case ">=": oper = OperatorType.ge; break;
					case "<=": oper = OperatorType.le; break;
					case "<>": oper = OperatorType.neq; break;
					default: oper = OperatorType.Unknown; break;
				}
				if (isFlipped)
					oper = ReverseOperator(oper);

				if (oper == OperatorType.Unknown || place == null) return null;
				return new ColouredAtomicExpression(place, token, oper, constant, mChecking) { ExprString = str };
			}
			return null;
		}

		/// <summary>
		/// Resolves the place side of a coloured comparison, with tokenName null when there is no
		/// ':'. Places are matched as in FindPlace. A single match, or one the user chooses, also
		/// has its token description parsed against that place's token type.
		/// </summary>
		static bool FindColouredPlace(string str, PetriNet pn, out ColouredPlace place, out ColouredDescartesToken token)
		{
			List<ColouredPlace> list = pn.GetColouredPlaces();

			List<ColouredPlace> match = new List<ColouredPlace>();
			ColouredPlace matchID = null;
			bool samePath = false;

			string[] splitResult = str.Split(cplaceTokenSeparator);
			string tokenName = splitResult.Length < 2 ? null : splitResult[1].Trim();
			string name = splitResult[0];
			int lastDotIndex = name.LastIndexOf(".");
			string pureName;
			if (lastDotIndex >= 0)
				pureName = name.Substring(lastDotIndex + 1, name.Length - lastDotIndex - 1);
			else
				pureName = name;

			foreach (ColouredPlace p in list)
			{
				if (String.Format("#{0}#", p.Id) == pureName)
				{
					matchID = p;
					break;
				}

				if (name.Equals(p.HierarchicalName, StringComparison.CurrentCultureIgnoreCase))
				{
					if (!samePath) match.Clear();
					samePath = true;
					match.Add(p);
				}
				else if ((pureName.Equals(p.Name, StringComparison.CurrentCultureIgnoreCase))
				  && (!samePath))
				{
					match.Add(p);
				}
			}

			if (matchID != null)
			{
				match.Clear();
				match.Add(matchID);
			}

			if (match.Count == 0)
			{
				MessageBox.Show("No possible match for " + str);
				place = null;
				token = null;
				return false;
			}
			else if (match.Count == 1)
			{
				Console.WriteLine(str + " place found, ID: " + match[0].Id);

				place = match[0];

				token = FindColouredToken(tokenName, place);

				return true;
			}
			else
			{
				FormMultipleMatch form = new FormMultipleMatch(str);

				foreach (ColouredPlace p in match)
					form.AddPlace(p);

				if (form.ShowDialog() == DialogResult.OK)
				{
					place = (ColouredPlace)form.SelectedPlace;

					token = FindColouredToken(tokenName, place);

					return true;
				}

				place = null;
				token = null;
				return false;
			}
		}

		static ColouredDescartesToken FindColouredToken(string str, ColouredPlace place)
		{
			return Parser.ParseDescartesToken(str, place.TokenType);
		}

		/// <summary>
		/// Matching rules, applied to every place in turn. The last dot-separated segment written
		/// as '#id#' selects that place at once and ends the search. A case-insensitive match of
		/// the full string against HierarchicalName wins over plain name matches and clears any
		/// collected earlier. Otherwise a case-insensitive match of the last segment against Name
		/// is collected only while no hierarchical match has been seen.
		/// </summary>
		static Place FindPlace(string str, PetriNet pn)
		{
			List<Place> list = pn.GetPlaces();

			List<Place> match = new List<Place>();
			Place matchID = null;
			bool samePath = false;

			string name = str;
			int lastDotIndex = name.LastIndexOf(".");
			string pureName;
			if (lastDotIndex >= 0)
				pureName = name.Substring(lastDotIndex + 1, name.Length - lastDotIndex - 1);
			else
				pureName = name;

			foreach (Place p in list)
			{
				if (String.Format("#{0}#", p.Id) == pureName)
				{
					matchID = p;
					break;
				}

				if (name.Equals(p.HierarchicalName, StringComparison.CurrentCultureIgnoreCase))
				{
					if (!samePath) match.Clear();
					samePath = true;
					match.Add(p);
				}
				else if ((pureName.Equals(p.Name, StringComparison.CurrentCultureIgnoreCase))
				  && (!samePath))
				{
					match.Add(p);
				}
			}

			if (matchID != null)
			{
				match.Clear();
				match.Add(matchID);
			}

			// No match shows a message box and returns null. Several matches open
			// FormMultipleMatch so the user picks one, and cancelling returns null.
			if (match.Count == 0)
			{
				MessageBox.Show("No possible match for " + str);
				return null;
			}
			else if (match.Count == 1)
			{
				return match[0];
			}
			else
			{
				FormMultipleMatch form = new FormMultipleMatch(str);

				foreach (Place p in match)
					form.AddPlace(p);

				if (form.ShowDialog() == DialogResult.OK)
					return (Place)form.SelectedPlace;

				return null;
			}
		}

		/// <summary>
		/// Mirrors the direction of an inequality when the operands were swapped; eq, neq and all
		/// other values pass through.
		/// </summary>
		static OperatorType ReverseOperator(OperatorType op)
		{
			switch (op)
			{
				case OperatorType.ge: return OperatorType.le;
				case OperatorType.le: return OperatorType.ge;
				case OperatorType.gt: return OperatorType.lt;
				case OperatorType.lt: return OperatorType.gt;
				default: return op;
			}
		}

		/// <summary>
		/// The method parses the given string to determine the index of the first binary
		/// boolean operator ('|', '&', '→') that is lowest in the hierarchie of the CTL expression.
		/// </summary>
		/// <param name="str">The string the method parses</param>
		/// <returns>The index of the binary operator</returns>
		static int FindBinaryBoolOperatorOnOuterBracketLevel(string str)
		{
			// Depth is updated before the test, so an operator directly after a closing bracket
			// back at depth 0 is found, while one inside any bracket is skipped.
			int i = 0, level = 0;
			for (; i < str.Length; ++i)
			{
				if (str[i] == '(')
					++level;
				if (str[i] == ')')
					--level;

				if (level == 0 && binaryBoolOperators.Contains(str[i]))
					return i;
			}

			// This second pass is reached only when no '&' or '|' exists at the outer level.
			i = 0; level = 0;
			for (; i < str.Length; ++i)
			{
				if (str[i] == '(')
					++level;
				if (str[i] == ')')
					--level;

				if (level == 0 && lowPriBoolOperators.Contains(str[i]))
					return i;
			}

			return -1;
		}

		/// <summary>
		/// Replaces every character whose bracket depth exceeds level with '#' and keeps the
		/// length, so indices in the masked string match the original. The '(' that raises the
		/// depth is masked itself, but its matching ')' is not. Example with level 1: 'EU((a u b) u
		/// c)' becomes 'EU(######) u c)', leaving only the outer ' u '.
		/// </summary>
		static string MaskInnerBracketLevels(string s, int level = 0)
		{
			int curLevel = 0;

			char[] maskedChars = s.ToCharArray();

			for (int i = 0; i < maskedChars.Length; ++i)
			{
				if (maskedChars[i] == '(')
					++curLevel;
				if (maskedChars[i] == ')')
					--curLevel;

				// Masking inner bracket levels with the '#' char
				// to determine W, U, R for the first level of
				// spaces (' ')
				if (curLevel > level)
					maskedChars[i] = '#';
			}

			StringBuilder sb = new StringBuilder();
			foreach (var item in maskedChars)
				sb.Append(item);

			return sb.ToString();
		}
	}
}
