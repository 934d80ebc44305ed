// Stand-in for ZetaModelChecker's arithmetic visitors (ZetaModelChecker.TemporalLogics.Arithmetic.Transformers):
// the visitor base that rejects every node it does not handle, the tree-rebuilding base, variable renaming,
// setting a variable to zero and evaluation to a double.
using System;
using System.Collections.Generic;
using System.Linq;
using ZetaModelChecker.TemporalLogics.Arithmetic.ExpressionTree;
using ZetaModelChecker.TemporalLogics.Common.ExpressionTree;

namespace ZetaModelChecker.TemporalLogics.Arithmetic.Transformers
{
    /// <summary>Every Visit throws until a subclass handles that node type.</summary>
    public abstract class ErrorBaseArithmeticVisitor<T>
    {
        protected T Unsupported(Expression expression)
        {
            throw new NotSupportedException(String.Format("{0} does not support '{1}'.", GetType().Name, expression));
        }

        public virtual T Visit(Add expression) { return Unsupported(expression); }
        public virtual T Visit(Subtract expression) { return Unsupported(expression); }
        public virtual T Visit(Multiply expression) { return Unsupported(expression); }
        public virtual T Visit(Divide expression) { return Unsupported(expression); }
        public virtual T Visit(IntegerDivide expression) { return Unsupported(expression); }
        public virtual T Visit(Power expression) { return Unsupported(expression); }
        public virtual T Visit(Negate expression) { return Unsupported(expression); }
        public virtual T Visit(Function expression) { return Unsupported(expression); }
        public virtual T Visit(VariableReference expression) { return Unsupported(expression); }
        public virtual T Visit(ConstantIntegerValue expression) { return Unsupported(expression); }
        public virtual T Visit(ConstantDoubleValue expression) { return Unsupported(expression); }
        public virtual T Visit(ConstantEulersNumber expression) { return Unsupported(expression); }
    }

    /// <summary>Rebuilds the tree from its visited children; subclasses decide what becomes of variables.</summary>
    public abstract class VariableManipulatorVisitor : ErrorBaseArithmeticVisitor<Expression>
    {
        public override Expression Visit(Add e) { return new Add(e.LeftOperand.Accept(this), e.RightOperand.Accept(this)); }
        public override Expression Visit(Subtract e) { return new Subtract(e.LeftOperand.Accept(this), e.RightOperand.Accept(this)); }
        public override Expression Visit(Multiply e) { return new Multiply(e.LeftOperand.Accept(this), e.RightOperand.Accept(this)); }
        public override Expression Visit(Divide e) { return new Divide(e.LeftOperand.Accept(this), e.RightOperand.Accept(this)); }
        public override Expression Visit(IntegerDivide e) { return new IntegerDivide(e.LeftOperand.Accept(this), e.RightOperand.Accept(this)); }
        public override Expression Visit(Power e) { return new Power(e.LeftOperand.Accept(this), e.RightOperand.Accept(this)); }
        public override Expression Visit(Negate e) { return new Negate(e.Operand.Accept(this)); }
        public override Expression Visit(Function e) { return e.WithParameters(e.Parameters.Select(p => p.Accept(this)).ToList()); }
        public override Expression Visit(ConstantIntegerValue e) { return e; }
        public override Expression Visit(ConstantDoubleValue e) { return e; }
        public override Expression Visit(ConstantEulersNumber e) { return e; }
    }

    public class RenameVariableVisitor : VariableManipulatorVisitor
    {
        private readonly string oldName;
        private readonly string newName;

        public RenameVariableVisitor(string oldName, string newName)
        {
            this.oldName = oldName;
            this.newName = newName;
        }

        public override Expression Visit(VariableReference e)
        {
            return e.Name == oldName ? new VariableReference(newName) : e;
        }

        public static Expression RenameVariable(Expression expression, string oldName, string newName)
        {
            return expression.Accept(new RenameVariableVisitor(oldName, newName));
        }
    }

    public class VariableToZeroVisitor : VariableManipulatorVisitor
    {
        private readonly string name;

        public VariableToZeroVisitor(string name)
        {
            this.name = name;
        }

        public override Expression Visit(VariableReference e)
        {
            return e.Name == name ? (Expression)new ConstantIntegerValue(0) : e;
        }

        public static Expression SetVariableToZero(Expression expression, string name)
        {
            return expression.Accept(new VariableToZeroVisitor(name));
        }
    }

    /// <summary>Evaluates a tree; variables are looked up among the integer values first, then the doubles.</summary>
    public class EvaluateConstantExpressionsVisitor : ErrorBaseArithmeticVisitor<double>
    {
        private readonly Dictionary<string, int> intVariables;
        private readonly Dictionary<string, double> doubleVariables;

        public EvaluateConstantExpressionsVisitor(Dictionary<string, int> intVariables, Dictionary<string, double> doubleVariables)
        {
            this.intVariables = intVariables;
            this.doubleVariables = doubleVariables;
        }

        public override double Visit(Add e) { return e.LeftOperand.Accept(this) + e.RightOperand.Accept(this); }
        public override double Visit(Subtract e) { return e.LeftOperand.Accept(this) - e.RightOperand.Accept(this); }
        public override double Visit(Multiply e) { return e.LeftOperand.Accept(this) * e.RightOperand.Accept(this); }
        public override double Visit(Divide e) { return e.LeftOperand.Accept(this) / e.RightOperand.Accept(this); }
        public override double Visit(IntegerDivide e) { return Math.Truncate(e.LeftOperand.Accept(this) / e.RightOperand.Accept(this)); }
        public override double Visit(Power e) { return Math.Pow(e.LeftOperand.Accept(this), e.RightOperand.Accept(this)); }
        public override double Visit(Negate e) { return -e.Operand.Accept(this); }
        public override double Visit(Function e) { return e.Evaluate(p => p.Accept(this)); }
        public override double Visit(ConstantIntegerValue e) { return e.Value; }
        public override double Visit(ConstantDoubleValue e) { return e.Value; }
        public override double Visit(ConstantEulersNumber e) { return Math.E; }

        public override double Visit(VariableReference e)
        {
            int i;
            double d;
            if (intVariables != null && intVariables.TryGetValue(e.Name, out i)) return i;
            if (doubleVariables != null && doubleVariables.TryGetValue(e.Name, out d)) return d;
            throw new ArgumentException(String.Format("The variable '{0}' has no value.", e.Name));
        }

        public static double ReduceExpressionToDouble(Dictionary<string, int> intVariables, Dictionary<string, double> doubleVariables, Expression expression)
        {
            return expression.Accept(new EvaluateConstantExpressionsVisitor(intVariables, doubleVariables));
        }
    }
}
