// Stand-in for ZetaModelChecker's arithmetic expression tree (ZetaModelChecker.TemporalLogics.Common.ExpressionTree
// and .Arithmetic.ExpressionTree). ToString gives text that ArithmeticParser reads back to the same tree.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ZetaModelChecker.TemporalLogics.Arithmetic.Transformers;

namespace ZetaModelChecker.TemporalLogics.Common.ExpressionTree
{
    public abstract class Expression
    {
        /// <summary>Variable or function name; the operator sign for operators.</summary>
        public virtual string Name { get { return GetType().Name; } }

        /// <summary>Binding strength used by ToString: 1 + -, 2 * / \, 3 unary -, 4 ^, 5 atoms.</summary>
        internal virtual int Precedence { get { return 5; } }

        public abstract T Accept<T>(ErrorBaseArithmeticVisitor<T> visitor);
    }

    public abstract class BinaryOperator : Expression
    {
        protected BinaryOperator(Expression left, Expression right)
        {
            LeftOperand = left;
            RightOperand = right;
        }

        public Expression LeftOperand { get; private set; }
        public Expression RightOperand { get; private set; }

        public override string ToString()
        {
            // Power groups to the right, the others to the left.
            bool right = this is Arithmetic.ExpressionTree.Power;
            return Wrap(LeftOperand, right ? LeftOperand.Precedence <= Precedence : LeftOperand.Precedence < Precedence)
                + " " + Name + " "
                + Wrap(RightOperand, right ? RightOperand.Precedence < Precedence : RightOperand.Precedence <= Precedence);
        }

        internal static string Wrap(Expression e, bool parenthesize)
        {
            return parenthesize ? "(" + e + ")" : e.ToString();
        }
    }

    public abstract class UnaryOperator : Expression
    {
        protected UnaryOperator(Expression operand)
        {
            Operand = operand;
        }

        public Expression Operand { get; private set; }
    }
}

namespace ZetaModelChecker.TemporalLogics.Arithmetic.ExpressionTree
{
    using ZetaModelChecker.TemporalLogics.Common.ExpressionTree;

    public class Add : BinaryOperator
    {
        public Add(Expression left, Expression right) : base(left, right) { }
        public override string Name { get { return "+"; } }
        internal override int Precedence { get { return 1; } }
        public override T Accept<T>(ErrorBaseArithmeticVisitor<T> visitor) { return visitor.Visit(this); }
    }

    public class Subtract : BinaryOperator
    {
        public Subtract(Expression left, Expression right) : base(left, right) { }
        public override string Name { get { return "-"; } }
        internal override int Precedence { get { return 1; } }
        public override T Accept<T>(ErrorBaseArithmeticVisitor<T> visitor) { return visitor.Visit(this); }
    }

    public class Multiply : BinaryOperator
    {
        public Multiply(Expression left, Expression right) : base(left, right) { }
        public override string Name { get { return "*"; } }
        internal override int Precedence { get { return 2; } }
        public override T Accept<T>(ErrorBaseArithmeticVisitor<T> visitor) { return visitor.Visit(this); }
    }

    public class Divide : BinaryOperator
    {
        public Divide(Expression left, Expression right) : base(left, right) { }
        public override string Name { get { return "/"; } }
        internal override int Precedence { get { return 2; } }
        public override T Accept<T>(ErrorBaseArithmeticVisitor<T> visitor) { return visitor.Visit(this); }
    }

    /// <summary>Quotient truncated to a whole number, written a \ b.</summary>
    public class IntegerDivide : BinaryOperator
    {
        public IntegerDivide(Expression left, Expression right) : base(left, right) { }
        public override string Name { get { return "\\"; } }
        internal override int Precedence { get { return 2; } }
        public override T Accept<T>(ErrorBaseArithmeticVisitor<T> visitor) { return visitor.Visit(this); }
    }

    public class Power : BinaryOperator
    {
        public Power(Expression left, Expression right) : base(left, right) { }
        public override string Name { get { return "^"; } }
        internal override int Precedence { get { return 4; } }
        public override T Accept<T>(ErrorBaseArithmeticVisitor<T> visitor) { return visitor.Visit(this); }
    }

    public class Negate : UnaryOperator
    {
        public Negate(Expression operand) : base(operand) { }
        public override string Name { get { return "-"; } }
        internal override int Precedence { get { return 3; } }
        public override T Accept<T>(ErrorBaseArithmeticVisitor<T> visitor) { return visitor.Visit(this); }
        public override string ToString() { return "-" + BinaryOperator.Wrap(Operand, Operand.Precedence < Precedence); }
    }

    /// <summary>
    /// A call f(a, b, ...). The evaluator, set by the function builder that made the node, gets the
    /// parameter expressions and a callback that evaluates one of them.
    /// </summary>
    public class Function : Expression
    {
        private readonly string name;
        private readonly Func<IList<Expression>, Func<Expression, double>, double> evaluator;

        public Function(string name, IList<Expression> parameters, Func<IList<Expression>, Func<Expression, double>, double> evaluator)
        {
            this.name = name;
            this.evaluator = evaluator;
            Parameters = parameters;
        }

        public override string Name { get { return name; } }
        public IList<Expression> Parameters { get; private set; }

        /// <summary>The same function over other parameters (used by tree rewriting).</summary>
        public Function WithParameters(IList<Expression> parameters)
        {
            return new Function(name, parameters, evaluator);
        }

        public double Evaluate(Func<Expression, double> evaluate)
        {
            return evaluator(Parameters, evaluate);
        }

        public override T Accept<T>(ErrorBaseArithmeticVisitor<T> visitor) { return visitor.Visit(this); }
        public override string ToString() { return name + "(" + string.Join(", ", Parameters.Select(p => p.ToString())) + ")"; }
    }

    public class VariableReference : Expression
    {
        private readonly string name;

        public VariableReference(string name)
        {
            this.name = name;
        }

        public override string Name { get { return name; } }
        public override T Accept<T>(ErrorBaseArithmeticVisitor<T> visitor) { return visitor.Visit(this); }
        public override string ToString() { return name; }
    }

    public class ConstantIntegerValue : Expression
    {
        public ConstantIntegerValue(int value)
        {
            Value = value;
        }

        public int Value { get; private set; }
        internal override int Precedence { get { return Value < 0 ? 3 : 5; } }
        public override T Accept<T>(ErrorBaseArithmeticVisitor<T> visitor) { return visitor.Visit(this); }
        public override string ToString() { return Value.ToString(CultureInfo.InvariantCulture); }
    }

    public class ConstantDoubleValue : Expression
    {
        public ConstantDoubleValue(double value)
        {
            Value = value;
        }

        public double Value { get; private set; }
        internal override int Precedence { get { return Value < 0 ? 3 : 5; } }
        public override T Accept<T>(ErrorBaseArithmeticVisitor<T> visitor) { return visitor.Visit(this); }
        public override string ToString() { return Value.ToString("R", CultureInfo.InvariantCulture); }
    }

    /// <summary>The constant e, written e.</summary>
    public class ConstantEulersNumber : Expression
    {
        public override string Name { get { return "e"; } }
        public override T Accept<T>(ErrorBaseArithmeticVisitor<T> visitor) { return visitor.Visit(this); }
        public override string ToString() { return "e"; }
    }
}
