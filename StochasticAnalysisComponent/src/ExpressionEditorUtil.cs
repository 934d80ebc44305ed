/*
 * Builds the entries an expression editor offers for insertion: a fixed set of math functions, the
 * net's places and transitions, and its sensitivity parameters. Each entry maps a display label to
 * a FunctionInfo that holds the text to insert and a selection offset and length within that text.
 * Every Add method writes into a dictionary supplied by the caller with Dictionary.Add. A label
 * that is already present, for example from calling AddStandardFunctions twice or from two places
 * with the same hierarchical name, therefore throws ArgumentException.
 */
using System;
using System.Collections.Generic;
using PetriNetBase;
using StochasticAnalysisComponent.Controls;

namespace StochasticAnalysisComponent
{
    internal static class ExpressionEditorUtil
    {
        /// <summary>
        /// Filled once by the static constructor and only read afterwards; AddStandardFunctions
        /// copies its pairs into the caller's dictionary.
        /// </summary>
        private static readonly IDictionary<String, FunctionInfo> StandardFunctions;
        static ExpressionEditorUtil()
        {
            StandardFunctions = new Dictionary<string, FunctionInfo>();
            // Offset 4 in "exp()" falls between the parentheses, and a length of 0 means nothing
            // is selected there.
            StandardFunctions.Add("Exponential: exp()", new FunctionInfo() { FunctionText = "exp()", SelectionOffset = 4, SelectionLength = 0 });
            StandardFunctions.Add("10-based Logarithm: lg()", new FunctionInfo() { FunctionText = "lg()", SelectionOffset = 3, SelectionLength = 0 });
            StandardFunctions.Add("2-based Logarithm: lb()", new FunctionInfo() { FunctionText = "lb()", SelectionOffset = 3, SelectionLength = 0 });
            StandardFunctions.Add("Natural Logarithm: ln()", new FunctionInfo() { FunctionText = "ln()", SelectionOffset = 3, SelectionLength = 0 });
            // Offset 4 in "log(,)" falls just before the comma, at the first argument.
            StandardFunctions.Add("Logarithm: log(,)", new FunctionInfo() { FunctionText = "log(,)", SelectionOffset = 4, SelectionLength = 0 });
            StandardFunctions.Add("Sine: sin()", new FunctionInfo() { FunctionText = "sin()", SelectionOffset = 4, SelectionLength = 0 });
            StandardFunctions.Add("Cosine: cos()", new FunctionInfo() { FunctionText = "cos()", SelectionOffset = 4, SelectionLength = 0 });
        }

        public static void AddStandardFunctions(IDictionary<String, FunctionInfo> functions)
        {
            foreach (var kvp in StandardFunctions)
            {
                functions.Add(kvp);
            }
        }

        public static void AddPlaces(IDictionary<String, FunctionInfo> functions, PetriNet net)
        {
            foreach (var place in net.GetNonVisualPlaces())
            {
                // The "P: " prefix keeps a place label apart from a transition label with the same
                // name. The offset equals the name's length, so it falls at the end of the
                // inserted name.
                functions.Add("P: " + place.HierarchicalName, new FunctionInfo() { FunctionText = place.HierarchicalName, SelectionOffset = place.HierarchicalName.Length, SelectionLength = 0 });
            }
        }
        public static void AddTransitions(IDictionary<String, FunctionInfo> functions, PetriNet net)
        {
            foreach (var transition in net.GetTransitions())
            {
                functions.Add("T: " + transition.HierarchicalName, new FunctionInfo() { FunctionText = transition.HierarchicalName, SelectionOffset = transition.HierarchicalName.Length, SelectionLength = 0 });
            }
        }

        public static void AddSensitivityParameters(IDictionary<String, FunctionInfo> functions, PetriNet net)
        {
            AddSensitivityParameters(functions, net.SensitivityNetParameterCollection);
        }

        /// <summary>
        /// The label joins name and description, while only the name is inserted, with the offset
        /// at its end.
        /// </summary>
        public static void AddSensitivityParameters(IDictionary<String, FunctionInfo> functions, PetriNetBase.Sensitivity.SensitivityNetParameterCollection parameters)
        {
            foreach (var parameter in parameters)
            {
                functions.Add(parameter.Name + ": " + parameter.Description, new FunctionInfo() { FunctionText = parameter.Name, SelectionOffset = parameter.Name.Length, SelectionLength = 0 });
            }
        }
    }
}
