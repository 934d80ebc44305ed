// Stand-in for ZetaModelChecker's arithmetic parser (ZetaModelChecker.TemporalLogics.Arithmetic and
// .Arithmetic.FunctionExtensions): a recursive-descent parser for + - * / \ ^, unary -, int/double literals,
// the constant e, calls f(a, b) and identifiers that may contain dots (Net.Place), with function and
// variable builders and the default functions exp, lg, lb, ln, log(x, b), sin, cos.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ZetaModelChecker.TemporalLogics.Arithmetic.ExpressionTree;
using ZetaModelChecker.TemporalLogics.Arithmetic.FunctionExtensions;
using ZetaModelChecker.TemporalLogics.Common.ExpressionTree;

namespace ZetaModelChecker.TemporalLogics.Arithmetic.FunctionExtensions
{
    /// <summary>Makes the Function nodes for the names it knows.</summary>
    public interface IFunctionBuilder
    {
        bool Builds(string name);
        /// <summary>Whether a plain name may stand as a parameter of this builder's functions (e.g. a reward name).</summary>
        bool DeclaresParameter(string name);
        Function Build(string name, IList<Expression> parameters);
    }

    /// <summary>A function of fixed arity over the parameter values.</summary>
    internal class NumericFunctionBuilder : IFunctionBuilder
    {
        private readonly string name;
        private readonly int arity;
        private readonly Func<double[], double> body;

        public NumericFunctionBuilder(string name, int arity, Func<double[], double> body)
        {
            this.name = name;
            this.arity = arity;
            this.body = body;
        }

        public bool Builds(string name) { return name == this.name; }
        public bool DeclaresParameter(string name) { return false; }

        public Function Build(string name, IList<Expression> parameters)
        {
            if (parameters.Count != arity)
            {
                throw new ArgumentException(String.Format("The function '{0}' takes {1} parameter(s).", name, arity));
            }
            return new Function(name, parameters, (ps, eval) => body(ps.Select(eval).ToArray()));
        }
    }
}

namespace ZetaModelChecker.TemporalLogics.Arithmetic
{
    /// <summary>Declares the variable names an expression may use.</summary>
    public interface IVariableBuilder
    {
        bool Declares(string name);
    }

    public class SimpleVariableBuilder : IVariableBuilder
    {
        private readonly HashSet<string> names;

        public SimpleVariableBuilder(string category, IEnumerable<string> names)
        {
            this.names = new HashSet<string>(names);
        }

        public bool Declares(string name) { return names.Contains(name); }
    }

    public static class ArithmeticParser
    {
        public static IFunctionBuilder[] DefaultFunctionBuilders
        {
            get
            {
                return new IFunctionBuilder[]
                {
                    new NumericFunctionBuilder("exp", 1, a => Math.Exp(a[0])),
                    new NumericFunctionBuilder("lg", 1, a => Math.Log10(a[0])),
                    new NumericFunctionBuilder("lb", 1, a => Math.Log(a[0], 2)),
                    new NumericFunctionBuilder("ln", 1, a => Math.Log(a[0])),
                    new NumericFunctionBuilder("log", 2, a => Math.Log(a[0], a[1])),
                    new NumericFunctionBuilder("sin", 1, a => Math.Sin(a[0])),
                    new NumericFunctionBuilder("cos", 1, a => Math.Cos(a[0])),
                };
            }
        }

        /// <summary>Parses with the default functions; any identifier is a variable.</summary>
        public static Expression Parse(string text)
        {
            return Parse(text, DefaultFunctionBuilders, new IVariableBuilder[0], true);
        }

        /// <summary>
        /// With allowUndeclaredVariables false an identifier must be declared by one of the variable builders.
        /// </summary>
        public static Expression Parse(string text, IFunctionBuilder[] functions, IVariableBuilder[] variables, bool allowUndeclaredVariables)
        {
            var parser = new Parser(text, functions, variables, allowUndeclaredVariables);
            var result = parser.ParseSum();
            if (parser.Peek() != null)
            {
                throw parser.Error("Unexpected '" + parser.Peek() + "'");
            }
            return result;
        }

        private class Parser
        {
            private readonly List<string> tokens = new List<string>();
            private readonly string text;
            private readonly IFunctionBuilder[] functions;
            private readonly IVariableBuilder[] variables;
            private readonly bool allowUndeclared;
            private int position;
            private IFunctionBuilder enclosingFunction;

            public Parser(string text, IFunctionBuilder[] functions, IVariableBuilder[] variables, bool allowUndeclared)
            {
                this.text = text ?? "";
                this.functions = functions;
                this.variables = variables;
                this.allowUndeclared = allowUndeclared;
                Tokenize();
            }

            public FormatException Error(string message)
            {
                return new FormatException(String.Format("{0} in the expression '{1}'.", message, text));
            }

            private void Tokenize()
            {
                int i = 0;
                while (i < text.Length)
                {
                    char c = text[i];
                    int start = i;
                    if (Char.IsWhiteSpace(c)) { i++; continue; }
                    if (Char.IsDigit(c) || (c == '.' && i + 1 < text.Length && Char.IsDigit(text[i + 1])))
                    {
                        while (i < text.Length && (Char.IsDigit(text[i]) || text[i] == '.')) i++;
                        if (i < text.Length && (text[i] == 'e' || text[i] == 'E'))
                        {
                            int j = i + 1;
                            if (j < text.Length && (text[j] == '+' || text[j] == '-')) j++;
                            if (j < text.Length && Char.IsDigit(text[j]))
                            {
                                i = j;
                                while (i < text.Length && Char.IsDigit(text[i])) i++;
                            }
                        }
                    }
                    else if (Char.IsLetter(c) || c == '_')
                    {
                        while (i < text.Length && (Char.IsLetterOrDigit(text[i]) || text[i] == '_' || text[i] == '.')) i++;
                    }
                    else if ("+-*/\\^(),".IndexOf(c) >= 0)
                    {
                        i++;
                    }
                    else
                    {
                        throw Error("Unexpected character '" + c + "'");
                    }
                    tokens.Add(text.Substring(start, i - start));
                }
            }

            public string Peek() { return position < tokens.Count ? tokens[position] : null; }

            private string Next()
            {
                var token = Peek();
                if (token == null) throw Error("Unexpected end");
                position++;
                return token;
            }

            private void Expect(string token)
            {
                if (Next() != token) throw Error("'" + token + "' expected");
            }

            public Expression ParseSum()
            {
                var left = ParseProduct();
                while (Peek() == "+" || Peek() == "-")
                {
                    left = Next() == "+" ? (Expression)new Add(left, ParseProduct()) : new Subtract(left, ParseProduct());
                }
                return left;
            }

            private Expression ParseProduct()
            {
                var left = ParseUnary();
                while (Peek() == "*" || Peek() == "/" || Peek() == "\\")
                {
                    var op = Next();
                    var right = ParseUnary();
                    left = op == "*" ? new Multiply(left, right) : op == "/" ? (Expression)new Divide(left, right) : new IntegerDivide(left, right);
                }
                return left;
            }

            private Expression ParseUnary()
            {
                if (Peek() == "-")
                {
                    Next();
                    return new Negate(ParseUnary());
                }
                var basis = ParsePrimary();
                if (Peek() == "^")
                {
                    Next();
                    return new Power(basis, ParseUnary());
                }
                return basis;
            }

            private Expression ParsePrimary()
            {
                var token = Next();
                if (token == "(")
                {
                    var inner = ParseSum();
                    Expect(")");
                    return inner;
                }
                if (Char.IsDigit(token[0]) || token[0] == '.')
                {
                    int i;
                    double d;
                    if (token.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && Int32.TryParse(token, NumberStyles.None, CultureInfo.InvariantCulture, out i))
                        return new ConstantIntegerValue(i);
                    if (Double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                        return new ConstantDoubleValue(d);
                    throw Error("Bad number '" + token + "'");
                }
                if (Char.IsLetter(token[0]) || token[0] == '_')
                {
                    if (Peek() == "(")
                    {
                        Next();
                        var builder = functions.FirstOrDefault(f => f.Builds(token));
                        if (builder == null) throw Error("Unknown function '" + token + "'");
                        var outer = enclosingFunction;
                        enclosingFunction = builder;
                        var parameters = new List<Expression>();
                        if (Peek() != ")")
                        {
                            parameters.Add(ParseSum());
                            while (Peek() == ",")
                            {
                                Next();
                                parameters.Add(ParseSum());
                            }
                        }
                        Expect(")");
                        enclosingFunction = outer;
                        return builder.Build(token, parameters);
                    }
                    if (token == "e")
                    {
                        return new ConstantEulersNumber();
                    }
                    if (!allowUndeclared && !variables.Any(v => v.Declares(token))
                        && (enclosingFunction == null || !enclosingFunction.DeclaresParameter(token)))
                    {
                        throw Error("Unknown variable '" + token + "'");
                    }
                    return new VariableReference(token);
                }
                throw Error("Unexpected '" + token + "'");
            }
        }
    }
}
