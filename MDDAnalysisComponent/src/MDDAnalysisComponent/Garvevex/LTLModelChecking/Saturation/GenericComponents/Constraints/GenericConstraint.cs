using System;
using System.Collections.Generic;

using MDDAnalysisComponent.DecDiagPackage.MDDPackage;

namespace MDDAnalysisComponent.Garvevex.LTLModelChecking.Saturation.GenericComponents.Constraints
{
	/// <summary>Represents a vector of constraints that the GenericConstraintHandler
	/// uses in the methods that use the ISaturationConstraint interface.
	/// This could be just an array, but this struct makes it possible to check whether
	/// the ConstraintVector that is supplied to the GenericConstraintHandler is actually
	/// from that GenericConstraintHandler, to make it clear that the indices are correct.
	/// This class is also responsible for Disposing MDDNodes when finished using the
	/// ConstraintVector.
	/// </summary>
	public struct ConstraintVector : IDisposable
	{
		/// <summary>
		/// Copies of this struct share this array, so a copy kept in the handler pool sees writes
		/// made through any other copy.
		/// </summary>
		private readonly MDDNode[] valuation;
		private readonly GenericConstraintHandler handler;
		private bool disposed;

		/// <summary>
		/// The vector starts out disposed, so the indexer throws until Initialize has been called.
		/// </summary>
		internal ConstraintVector(int size, GenericConstraintHandler handler)
		{
			this.disposed = true;
			this.valuation = new MDDNode[size];
			this.handler = handler;
		}

		/// <summary>
		/// With null, every slot is reset to null. Otherwise the length must equal the vector's
		/// size, and the values are copied in so the caller's array is not kept.
		/// </summary>
		public void Initialize(MDDNode[] values = null)
		{
			if (values == null)
			{
				for (int i = 0; i < this.valuation.Length; ++i)
				{
					this.valuation[i] = null;
				}
			}
			else
			{
				if (values.Length != this.valuation.Length)
					throw new ArgumentException("'values' contains more or less elements than this ConstraintVector.");
				// We use Array.Copy(...) instead of values.CopyTo(this.valuation, 0), because
				// some platforms seem to optimize Array.Copy(...) (but not Array copyTo), thus
				// improving performance in this class.
				Array.Copy(values, this.valuation, this.valuation.Length);
			}
			this.disposed = false;
		}

		/// <summary>
		/// Hands this vector back to the handler's pool. The pooled copy shares the same array, so
		/// a later NewConstraintVector may reuse these slots.
		/// </summary>
		public void Dispose()
		{
			this.handler.DisposeConstraintVector(this);
			this.disposed = true;
		}

		public MDDNode this[int i]
		{
			get
			{
				if (this.disposed)
					throw new ObjectDisposedException("ConstraintVector");
				return this.valuation[i];
			}
			set
			{
				if (this.disposed)
					throw new ObjectDisposedException("ConstraintVector");
				this.valuation[i] = value;
			}
		}
	}

	public class GenericConstraintHandler
	{
		protected List<IAtomicConstraint> atomicConstraints = new List<IAtomicConstraint>();
		protected ISaturationConstraint rootConstraint;

		public virtual int NumberOfConstraints
		{
			get
			{
				return this.atomicConstraints.Count;
			}
		}

		#region Constraint vector object pooling
		// Make this NewConstraintVector be a method, because upon construction of a ConstraintVector it can call the Dispose() function of this class
		// which has to been called when all objects (such as this class) have been constructed.
		private Stack<ConstraintVector> constraintVectorPool = new Stack<ConstraintVector>();

		/// <summary>
		/// A pooled vector keeps the size NumberOfConstraints had when it was first created.
		/// Constraints added after that are not reflected in reused vectors.
		/// </summary>
		public ConstraintVector NewConstraintVector(MDDNode[] values = null)
		{
			ConstraintVector constraintVector;
			// Use a stack of vectors to be able to initialize the constraintVector without having
			// to go through the algorithm in this class from here on.
			if (this.constraintVectorPool.Count > 0)
			{
				constraintVector = this.constraintVectorPool.Pop();
			}
			else
			{
				constraintVector = new ConstraintVector(this.NumberOfConstraints, this);
			}
			constraintVector.Initialize(values);
			return constraintVector;
		}

		internal void DisposeConstraintVector(ConstraintVector cv)
		{
			this.constraintVectorPool.Push(cv);
		}
		#endregion
	}

	/// <summary>Interprets whether a constraint holds in the case that it is negated (that is returns the opposite).</summary>
	/// <remarks>
	/// If in a monotonic mode, one could disable expanding a node deeper if the constraint only holds some arcs beneath it.
	/// </remarks>
	public class NegatedConstraint : ISaturationConstraint
	{
		private ISaturationConstraint operand;

		public ISaturationConstraint Operand
		{
			get
			{
				return this.operand;
			}
			set
			{
				this.operand = value;
			}
		}

		#region ISaturationConstraint Members

		/// <summary>
		/// Returns the opposite of the operand for the same node, level and state. Operand must be
		/// set before this is called.
		/// </summary>
		public bool IsAllowed(MDDNode constraintNode, int levelNumber, int state)
		{
			return ! this.operand.IsAllowed(constraintNode, levelNumber, state);
		}

		#endregion
	}

	public partial class OrConstraint : ISaturationConstraint
	{
	}

	public partial class XorConstraint : ISaturationConstraint
	{
	}
}
