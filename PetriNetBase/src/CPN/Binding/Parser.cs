using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PetriNetBase.PNException;

namespace PetriNetBase.CPN.Binding
{
    /// <summary>
    /// Parser for parsing strings into numbers and operations.
    /// </summary>
    public class Parser
    {
        private List<Variable> variables;

        /// <summary>
        /// Initializes a new instance of the <see cref="Parser"/> class.
        /// </summary>
        /// <param name="variables">The variables to be used during the parsing.</param>
        internal Parser (List<Variable> variables)
        {
            this.variables = variables;
        }

        /// <summary>
        /// Finds the variable by name.
        /// </summary>
        /// <param name="variableName">Name of the variable.</param>
        /// <returns>The variable with a specified name from the constructor.</returns>
        private Variable FindVariableByName (string variableName)
        {
            return variables.Find (x => x.Name == variableName);
        }

        #region Static variables

        /// <summary>
        /// Separates token groups in a marking, e.g. "2`[1,2]++1`[3,4]". TokensToString joins
        /// groups with the first entry.
        /// </summary>
        public static readonly string[] arcExpressionDelimiters = new string[] { "++" };
        private static readonly char[] binaryBoolOperators = new char[] { '&', '|' };

        private static readonly char[] relationSigns = new char[] { '>', '<', '=' };

        public static readonly string descartesBracketOpening = "[";
        public static readonly string descartesBracketClosing = "]";
        /// <summary>
        /// Both ',' and ';' split the components of a tuple token.
        /// </summary>
        public static readonly char[] descartesSeparator = new char[] { ',', ';' };
        /// <summary>
        /// The backtick separates multiplicity from token, e.g. "2`[1,2]" means two copies of
        /// [1,2].
        /// </summary>
        public static readonly char[] multiplicitySeparator = new char[] { '`' };

        #endregion

        /// <summary>
        /// Removes the descartes brackets ([...]) from the given string.<br />
        /// If there are no brackets, returns the original string.
        /// </summary>
        /// <param name="str">A string to be un-bracketed.</param>
        /// <returns>The string with removed descartes brackets ([...]); or the original string, if there were no brackets.</returns>
        /// <exception cref="PNSyntaxErrorException">If there are square brackets missing.</exception>
        public static string RemoveDescartesBrackets (string str)
        {
            // Only the outer pair is checked and stripped. "[1,2]" becomes "1,2", and "1,2" is
            // returned unchanged.
            str = str.Trim ();
            // Both brackets missing means the value is passed through unchanged. Exactly one
            // bracket present falls through to the syntax error below.
            if ((!str.StartsWith (descartesBracketOpening)) && (!str.EndsWith (descartesBracketClosing)))
            {
                return str;
            }
            else if ((str.StartsWith (descartesBracketOpening)) && (str.EndsWith (descartesBracketClosing)))
            {
                str = str.Substring (descartesBracketOpening.Length,
                    str.Length - descartesBracketOpening.Length - descartesBracketClosing.Length);
                return str;
            }
            else
            {
                // A value starts with a square bracket but does not end with one
                // or ends with one but does not start with one.
                throw new PNSyntaxErrorException (151, "Syntax error in input arc expression: " + str + ". Missing bracket(s).");
            }
        }

        /// <summary>
        /// Finds the variable or operation by name.
        /// </summary>
        /// <param name="variableName">Name of the variable.</param>
        /// <param name="variables">List of variables where to find the variable or operation.</param>
        /// <returns>If the variable name starts with "succ ", returns a new OperationResult containing the variable and successor operation; else returns the variable with the given name.</returns>
        public static SingleValue FindVariableOrOperationByName (string variableName, List<Variable> variables)
        {
            // The prefix is peeled recursively, so "succ succ x" wraps x in two successor
            // operations.
            if (variableName.StartsWith ("succ "))
            {
                return new OperationResult (FindVariableOrOperationByName (variableName.Substring ("succ ".Length), variables),
                    TokenOperations.Successor);
            }
            else
            {
                return variables.Find (x => x.Name == variableName);
            }
        }

        /// <summary>
        /// Finds a variable by name in a list of variables.
        /// </summary>
        /// <param name="variableName">Name of the variable.</param>
        /// <param name="variables">The list of variables where the variable is looked for.</param>
        /// <returns>The variable from the list, if there is one with the given name; <c>null</c> otherwise.</returns>
        public static Variable FindVariableByName (string variableName, List<Variable> variables)
        {
            return variables.Find (x => x.Name == variableName);
        }

        #region Guard Exprs Parser

        /// <summary>
        /// Parses the given string as a guard expression.
        /// </summary>
        /// <param name="str">The string to be parsed.</param>
        /// <returns>The guard.</returns>
        internal Constraint ParseGuardExpression (string str)
        {
            // An empty or missing guard never restricts a binding.
            if ((str == null) || (str == ""))
            {
                return new TrueConstraint();
            }

            // Doubled operators must be collapsed before parsing.
            // FindBinaryBoolOperatorOnOuterBracketLevel matches single characters and splits at
            // the first one, so a leftover "&&" would leave an empty operand.
            str = str.Replace ("&&", "&");
            str = str.Replace ("||", "|");

            return ParseGuardExpressionInternal (str);
        }

        /// <summary>
        /// Parses the given string as a guard expression.<br />
        /// It DOESN'T HANDLE "&&" AND "||"!!
        /// </summary>
        /// <param name="str">The string to be parsed.</param>
        /// <returns>The guard.</returns>
        private Constraint ParseGuardExpressionInternal (string str)
        {
            Constraint constraint = null;
            int index = -1;

            str = str.Trim ();

            // 1) find top-level operator,
            // call ParseGuardExpression for both operands and then hang them under the operand node
            // or if they are relations, create RelationConstraint objects
            // note : operators are recognized for cycle iterations
            if ((index = FindBinaryBoolOperatorOnOuterBracketLevel (str)) >= 0)
            {
                constraint = ParseBoolOperator (str[index], ParseGuardExpressionInternal (str.Substring (0, index)),
                    ParseGuardExpressionInternal (str.Substring (index + 1, str.Length - (index + 1))));
            }
            // 2) (unary) negation
            else if ((str.Length >= 2) && (str[0] == '!'))
            {
                constraint = ParseNegateOperator (ParseGuardExpressionInternal (str.Substring (1, str.Length - 1)));
            }
            // 3) the argument is surrounded by brackets
            else if ((str.Length >= 2) && (str[0] == '(') && (str[str.Length - 1] == ')'))
            {
                // check#1: the brackets around are really an operator (e.g. "(X+Y)>(Y+X)" doesn't satisfy)
                int depth = 1;
                // If depth hits zero before the last character, the first '(' closes early. In
                // "(X+Y)>(Y+X)" that happens at index 4, constraint stays null and the exception
                // below is raised.
                for (int i = 1; i < (str.Length - 1); i++)
                {
                    if (str[i] == '(')
                        depth++;
                    else if (str[i] == ')')
                        depth--;
                    if (depth == 0)
                        break;
                }
                if (depth > 0)
                {
                    // check#2: the brackets have to be recursively processed in the case like this "((y1=1)||(y2=2))&&(...) "
                    constraint = ParseGuardExpressionInternal (str.Substring (1, str.Length - 2));
                }
            }
            // 4) the atomic boolean
            else
            {
                constraint = BuildAtomicExpr (str);
            }

            if (constraint == null)
            {
                throw new PNInvalidArgumentException (160, "Unable to parse as a guard expression: " + str);
            }
            return constraint;
        }

        /// <summary>
        /// Builds the atomic guard expression (an equality, assignment or inequality operation)
        /// from the given string.
        /// </summary>
        /// <param name="str">The string representing the expression.</param>
        /// <returns>The atomic guard expression.</returns>
        private Constraint BuildAtomicExpr (string str)
        {
            // translate other possible surrogates to common allowed characters
            str = str.Replace ("!=", "<>");
            // Surrogates are rewritten before the scan. "!=" becomes "<>" so that '!' never
            // reaches the relation scanner.
            str = str.Replace ("≠", "<>");
            str = str.Replace ("≥", ">=");
            str = str.Replace ("≤", "<=");

            int index = 0;
            int len = 0; //length of the relation (1 or 2 chars)
            // The first relation character decides the split. A following relation character makes
            // it two characters long: "x>=1" gives index 1, len 2, left "x", operator ">=", right
            // "1".
            for (; index < str.Length; index++)
            {
                if (relationSigns.Contains (str[index]))
                {
                    if (relationSigns.Contains (str[index + 1]))
                    {
                        len = 2;
                        break;
                    }
                    else
                    {
                        len = 1;
                        break;
                    }
                }
            }
            if (len > 0)
            {
                string leftStr = str.Substring (0, index).Trim ();
                string rightStr = str.Substring (index + len, str.Length - (index + len)).Trim ();
                string operStr = str.Substring (index, len);

                return ParseAtomicExpression (leftStr, operStr, rightStr, str);
            }

            // No relation sign at all yields null, which the caller turns into error 160.
            return null;
        }

        /// <summary>
        /// Parses the atomic expression.
        /// </summary>
        /// <param name="leftStr">String representing the left value.</param>
        /// <param name="operStr">String containing the relation/assigning operation symbol.</param>
        /// <param name="rightStr">String representing the right value.</param>
        /// <param name="str">The string to be parsed.</param>
        /// <returns></returns>
        private RelationConstraint ParseAtomicExpression (string leftStr, string operStr, string rightStr, string str)
        {
            SingleValue leftValue = ParseValue (leftStr);
            SingleValue rightValue = ParseValue (rightStr);
            RelationConstraint.OperatorType oper = RelationConstraint.DetermineOperatorType (operStr);
            // Two relation characters that form no known operator, such as "=>", yield null and
            // end in error 160.
            if (oper == RelationConstraint.OperatorType.Unknown)
            {
                return null; // unknown operator type!
            }
            else if (oper == RelationConstraint.OperatorType.eq)
            {
                return new RelationConstraint (leftValue, oper, rightValue);
            }
            else
            {
                return new RelationConstraint (leftValue, oper, rightValue);
            }
        }

        /// <summary>
        /// Parses the specified value string to a new instance of the <see cref="SingleValue"/> class.
        /// </summary>
        /// <param name="valueString">String representing the value.</param>
        /// <returns>A new instance of the <see cref="SingleValue"/> class initialized by the given string.</returns>
        /// <exception cref="NotImplementedException">If the string represents a type of value not known to the parser.</exception>
        private SingleValue ParseValue (string valueString)
        {
            valueString = valueString.Trim ();
            if (valueString.StartsWith ("succ "))
            {
                return new OperationResult (ParseValue (valueString.Substring ("succ ".Length)), TokenOperations.Successor);
            }

            int val;
            // Integers are tried before variable names, so a variable whose name parses as an int
            // is never looked up.
            bool isConstant = int.TryParse (valueString, out val);
            // Constant number NOT inside an input arc expression (out of square brackets)
            if (isConstant)
            {
                return new ConstantValue (val);
            }

            // Variable
            Variable vari = FindVariableByName (valueString);
            if (vari != null)
            {
                return vari;
            }

            // A string that is neither an int, a "succ " form nor a declared variable cannot be
            // parsed.
            throw new NotImplementedException ("Not implemented case in Parser.ParseValue.");
        }

        /// <summary>
        /// Parses the negate operator and constraint.
        /// </summary>
        /// <param name="constraint">First constraint.</param>
        /// <returns>The new NegationConstraint.</returns>
        private NegationConstraint ParseNegateOperator (Constraint constraint)
        {
            return new NegationConstraint (constraint);
        }

        /// <summary>
        /// Parses the underlying boolean operator and its sub-constraints.
        /// </summary>
        /// <param name="operatorChar">Char representing the binary boolean operator.</param>
        /// <param name="constraint1">The first constraint.</param>
        /// <param name="constraint2">The second constraint.</param>
        /// <returns></returns>
        private BooleanConstraint ParseBoolOperator (char operatorChar, Constraint constraint1, Constraint constraint2)
        {
            // Only '&' and '|' are passed in here, because
            // FindBinaryBoolOperatorOnOuterBracketLevel returns only those characters.
            BooleanConstraint bc = null;
            switch (operatorChar)
            {
                case '&':
                    bc = new ANDConstraint ();
                    break;
                case '|':
                    bc = new ORConstraint ();
                    break;
            }

            bc.AddConstraint (constraint1);
            bc.AddConstraint (constraint2);
            return bc;
        }

        /// <summary>
        /// Finds the first occurrence of one of the binary boolean operators on the top level
        /// (i.e. not in brackets).
        /// </summary>
        /// <param name="str">The string to be searched in.</param>
        /// <returns>The index of the operator, if found; <c>-1</c> otherwise.</returns>
        private static int FindBinaryBoolOperatorOnOuterBracketLevel (string str)
        {
            int brackets = 0;
            int i = 0;
            for (; i < str.Length; i++)
            {
                // Brackets are counted before the test, so an operator inside any bracket pair is
                // skipped. Only depth-zero operators qualify, and the leftmost one wins.
                if (str[i] == '(')
                    brackets++;
                if (str[i] == ')')
                    brackets--;

                if (brackets == 0)
                {
                    if (binaryBoolOperators.Contains (str[i]))
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        #endregion

        #region Tokens parsers

        /// <summary>
        /// Parses the string containing tokens to a multiset.
        /// </summary>
        /// <param name="tokenType">Type of the tokens.</param>
        /// <param name="tokensString">The string containing the tokens.</param>
        /// <returns></returns>
        public static MultiSet<ColouredDescartesToken> ParseInitialTokens (ColouredDescartesTokenType tokenType, string tokensString)
        {
            MultiSet<ColouredDescartesToken> result = new MultiSet<ColouredDescartesToken> ();
            // Each group is either "n`token" or the word "all". "all" adds every token of the
            // domain once; any other group without a backtick is skipped.
            string[] tokensGroups = tokensString.Split (arcExpressionDelimiters, StringSplitOptions.RemoveEmptyEntries);
            foreach (string tokenGroup in tokensGroups)
            {
                string[] groupSplitted = tokenGroup.Split (multiplicitySeparator, 2);
                if (groupSplitted.Length < 2)
                {
                    string group = groupSplitted[0].Trim ();
                    if (group.Equals ("all", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Add all tokens in the domain
                        foreach (ColouredDescartesToken token in tokenType.GetFullDomain ())
                        {
                            result.AddElement (token);
                        }
                    }
                    continue;
                }
                // A multiplicity that is not an integer makes int.Parse throw.
                int multipl = int.Parse (groupSplitted[0]);
                string tokenGroupStr = groupSplitted[1];
                ColouredDescartesToken token2 = ParseDescartesToken (tokenGroupStr, tokenType);
                result.AddMultipleElement (token2, multipl);
            }
            return result;
        }

        /// <summary>
        /// Parses the string into a descartes token.
        /// </summary>
        /// <param name="str">The string to be converted to a token.</param>
        /// <param name="tokenType">Type of the tokens.</param>
        /// <returns>The descartes token.</returns>
        public static ColouredDescartesToken ParseDescartesToken (string str, ColouredDescartesTokenType tokenType)
        {
            // A null string gives a null token, used when reading empty multisets.
            if (str == null) { return null; } //reading empty multisets

            // All square brackets are removed, not only the outer pair, so nesting is flattened
            // before the tuple is split.
            string str1 = str.Replace (descartesBracketOpening, "").Replace (descartesBracketClosing, "");
            string[] simpleTokenStrings = str1.Split (descartesSeparator);
            ColouredDescartesToken complexToken = new ColouredDescartesToken (tokenType);
            int i = 0;
            foreach (string simpleTokenString in simpleTokenStrings)
            {
                ColouredSingleToken simpleToken = CreateSingleTokenFromString (simpleTokenString, tokenType[i]);
                complexToken[i] = simpleToken;
                i++;
            }
            // A token with fewer or more components than the colour set's dimension is rejected,
            // e.g. "[1]" for a two-dimensional set.
            if (i != complexToken.TokenType.Dimension)
            {
                throw new PNException.PNSyntaxErrorException (-1,
                    String.Format ("The given token {0} has {1} dimension(s) but the colour set {2} needs {3} dimension(s).",
                    str, i, tokenType.LongName, tokenType.Dimension));
            }
            return complexToken;
        }

        /// <summary>
        /// Creates the single token from string.
        /// </summary>
        /// <param name="tokenStr">The string representing the token.</param>
        /// <param name="tokenType">The type of the token.</param>
        /// <returns></returns>
        private static ColouredSingleToken CreateSingleTokenFromString (string tokenStr,
            ColouredSingleTokenType tokenType)
        {
            tokenStr = tokenStr.Replace (descartesBracketOpening, "");
            tokenStr = tokenStr.Replace (descartesBracketClosing, "");
            ColouredSingleToken token = new ColouredSingleToken (tokenType);

            int value = -1;
            // An integer inside the type's MinValue..MaxValue range is stored as Value. Anything
            // else, including an out-of-range integer, is stored as a string through
            // SetValueString.
            if (int.TryParse (tokenStr, out value))
            {
                if ((value >= tokenType.MinValue) && (value <= tokenType.MaxValue))
                {
                    token.Value = value;
                    return token;
                }
            }
            token.SetValueString (tokenStr);
            return token;
        }

        #endregion

        /// <summary>
        /// Converts the tokens multiset to a string.
        /// </summary>
        /// <param name="tokens">The tokens.</param>
        /// <returns></returns>
        public static string TokensToString (MultiSet<ColouredDescartesToken> tokens)
        {
            StringBuilder sb = new StringBuilder ();

            bool addPlus = false;
            foreach (KeyValuePair<ColouredDescartesToken, int> kvp in tokens)
            {
                if (addPlus)
                    sb.Append (arcExpressionDelimiters.First ());
                addPlus = true;

                int multipl = kvp.Value;
                ColouredDescartesToken tokenType = kvp.Key;
                // Each entry is written as multiplicity, backtick and value string, joined by
                // "++", matching the group format read by ParseInitialTokens.
                sb.AppendFormat ("{0}{2}{1}", multipl, tokenType.ValueString, multiplicitySeparator[0]);
            }

            return sb.ToString ();
        }

        /// <summary>
        /// Finds the constant value.
        /// </summary>
        /// <param name="subvalue">The subvalue.</param>
        /// <param name="valueType">Type of the value.</param>
        /// <returns></returns>
        internal static SingleValue FindConstantValue (string subvalue, ColouredSingleTokenType valueType)
        {
            ColouredSingleToken constToken = CreateSingleTokenFromString (subvalue, valueType);
            if (constToken == null)
                return null;
            SingleValue svConstToken = new ConstantValue (constToken);
            return svConstToken;
        }
    }
}
