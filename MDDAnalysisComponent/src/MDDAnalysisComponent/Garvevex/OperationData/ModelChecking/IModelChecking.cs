/*
 * CTL model checking over a state space MDD: it builds an expression tree from a string and
 * computes EX, EF, EG and EU state sets as MDDs, while the bool variants return a single verdict;
 * EU also has an overload that takes a collection of affected places.
 */
using System.Collections.Generic;
using PetriNetBase;
using MDDAnalysisComponent.CTLExpression;
using MDDAnalysisComponent.DecDiagPackage.Generic;
using MDDAnalysisComponent.DecDiagPackage.MDDPackage;
using MDDAnalysisComponent.Garvevex.Groups;

namespace MDDAnalysisComponent.Garvevex.OperationData.ModelChecking
{
    /// <summary>
    /// Encapsulates the result when executing the 
    /// algorithms and their supporting operations.
    /// </summary>
    public interface IModelChecking
    {
        /// <summary>
        /// Gets the groups.
        /// </summary>
        IGroups Groups { get;  }
        LevelsDescriptor<MDDNode, MDDFactory> LevelsDescriptor { get; }
        MDD StateSpace { get; }
        Expression BuildCtlExpressionTree(string expr);
        MDD EX(MDD P);
        MDD EF(MDD P);
        MDD EG(MDD P);
        MDD EU(MDD P, MDD Q);
        MDD EU(MDD P, MDD Q, ICollection<Place> affectedPlaces);

        bool EXbool(MDD P);
        bool EFbool(MDD P);
        bool EGbool(MDD P);
        bool EUbool(MDD P, MDD Q);
    }
}
