// Stand-in for the PDN.Analysis engine's explicit CTL model checker: reads the CTL syntax of MDDAnalysisComponent's CTL editor
// (& | -> ! ( ), true/false, "place relop int", AX EX AF EF AG EG, AU/EU/AW/EW/AR/ER(a u|w|r b)) and computes
// the satisfying states of a state space by fixpoints; a dead state counts as its own successor.
using System;
using System.Linq;
using PDN.Analysis.Common.PetriNet;

namespace PDN.Analysis.Engine
{
    internal static class CtlChecker
    {
        /// <summary>The states satisfying the formula; an empty formula holds everywhere.</summary>
        public static bool[] Check(string formula, StateSpace space)
        {
            if (String.IsNullOrWhiteSpace(formula))
            {
                return Enumerable.Repeat(true, space.Count).ToArray();
            }
            return Build(formula.Replace("=>", "→").Replace("->", "→"), space);
        }

        private static bool[] Not(bool[] a) { return a.Select(x => !x).ToArray(); }
        private static bool[] And(bool[] a, bool[] b) { return a.Select((x, i) => x && b[i]).ToArray(); }
        private static bool[] Or(bool[] a, bool[] b) { return a.Select((x, i) => x || b[i]).ToArray(); }

        private static bool[] Build(string s, StateSpace space)
        {
            s = s.Trim();
            int index = FindOperator(s, "&|");
            if (index < 0) index = FindOperator(s, "→");
            if (index >= 0)
            {
                var left = Build(s.Substring(0, index), space);
                var right = Build(s.Substring(index + 1), space);
                return s[index] == '&' ? And(left, right) : s[index] == '|' ? Or(left, right) : Or(Not(left), right);
            }
            if (s.Length >= 2 && s[0] == '(' && FindOperator(s.Substring(1), ")") == s.Length - 2)
            {
                return Build(s.Substring(1, s.Length - 2), space);
            }
            if (s.Length >= 2 && s[0] == '!')
            {
                return Not(Build(s.Substring(1), space));
            }
            if (s.Length >= 4 && (s[0] == 'A' || s[0] == 'E') && s[2] == '(')
            {
                bool all = s[0] == 'A';
                if ("UWR".IndexOf(s[1]) >= 0)
                {
                    var masked = Mask(s);
                    int sep = new[] { " u ", " w ", " r " }.Select(x => masked.IndexOf(x, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault(i => i >= 0);
                    if (sep <= 0) throw new FormatException("Missing ' u ', ' w ' or ' r ' in the CTL expression: " + s);
                    var p = Build(s.Substring(3, sep - 3), space);
                    var q = Build(s.Substring(sep + 2, s.Length - sep - 3), space);
                    switch (s[1])
                    {
                        case 'U': return Until(all, p, q, space);
                        case 'W':
                            return all ? Not(Until(false, Not(q), And(Not(p), Not(q)), space)) : Or(Until(false, p, q, space), Globally(false, p, space));
                        default:
                            return Not(Until(!all, Not(p), Not(q), space));
                    }
                }
                var operand = Build(s.Substring(2), space);
                var trueSet = Enumerable.Repeat(true, space.Count).ToArray();
                switch (s[1])
                {
                    case 'X': return Enumerable.Range(0, space.Count).Select(i => all ? space.Successors[i].All(j => operand[j]) : space.Successors[i].Any(j => operand[j])).ToArray();
                    case 'F': return Until(all, trueSet, operand, space);
                    case 'G': return Globally(all, operand, space);
                }
            }
            return Atom(s, space);
        }

        /// <summary>Index of the first of the characters on the outer bracket level, or -1.</summary>
        private static int FindOperator(string s, string characters)
        {
            int level = 0;
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '(') level++;
                if (s[i] == ')') level--;
                if (level == (characters == ")" ? -1 : 0) && characters.IndexOf(s[i]) >= 0) return i;
            }
            return -1;
        }

        /// <summary>Hides everything deeper than the first bracket level.</summary>
        private static string Mask(string s)
        {
            int level = 0;
            return new string(s.Select(c =>
            {
                if (c == '(') level++;
                var masked = level > 1 ? '#' : c;
                if (c == ')') level--;
                return masked;
            }).ToArray());
        }

        /// <summary>E(p U q) or A(p U q) as least fixpoint.</summary>
        private static bool[] Until(bool all, bool[] p, bool[] q, StateSpace space)
        {
            var z = (bool[])q.Clone();
            for (bool changed = true; changed; )
            {
                changed = false;
                for (int i = 0; i < space.Count; i++)
                {
                    if (!z[i] && p[i] && (all ? space.Successors[i].All(j => z[j]) : space.Successors[i].Any(j => z[j])))
                    {
                        z[i] = changed = true;
                    }
                }
            }
            return z;
        }

        /// <summary>AG p = !E(true U !p); EG p as greatest fixpoint.</summary>
        private static bool[] Globally(bool all, bool[] p, StateSpace space)
        {
            if (all)
            {
                return Not(Until(false, Enumerable.Repeat(true, space.Count).ToArray(), Not(p), space));
            }
            var z = (bool[])p.Clone();
            for (bool changed = true; changed; )
            {
                changed = false;
                for (int i = 0; i < space.Count; i++)
                {
                    if (z[i] && !space.Successors[i].Any(j => z[j]))
                    {
                        z[i] = false;
                        changed = true;
                    }
                }
            }
            return z;
        }

        private static bool[] Atom(string s, StateSpace space)
        {
            if (s.ToLowerInvariant() == "true") return Enumerable.Repeat(true, space.Count).ToArray();
            if (s.ToLowerInvariant() == "false") return new bool[space.Count];
            s = s.Replace("!=", "<>").Replace("≠", "<>").Replace("≥", ">=").Replace("≤", "<=");
            int at = s.IndexOfAny(new[] { '>', '<', '=' });
            if (at < 0) throw new FormatException("Unable to parse the following part of the given CTL expression: " + s);
            int length = at + 1 < s.Length && "<>=".IndexOf(s[at + 1]) >= 0 ? 2 : 1;
            string op = s.Substring(at, length), left = s.Substring(0, at).Trim(), right = s.Substring(at + length).Trim();
            int constant;
            bool flipped = int.TryParse(left, out constant);
            if (!flipped && !int.TryParse(right, out constant))
            {
                throw new FormatException("Unable to parse the following part of the given CTL expression: " + s);
            }
            var place = FindPlace(flipped ? right : left, space.Net);
            Func<int, int, bool> compare;
            switch (op)
            {
                case ">": compare = (a, b) => a > b; break;
                case "<": compare = (a, b) => a < b; break;
                case "=": compare = (a, b) => a == b; break;
                case ">=": compare = (a, b) => a >= b; break;
                case "<=": compare = (a, b) => a <= b; break;
                case "<>": compare = (a, b) => a != b; break;
                default: throw new FormatException("Unknown relation '" + op + "' in the CTL expression: " + s);
            }
            return space.States.Select(m => flipped ? compare(constant, m[place.Index]) : compare(m[place.Index], constant)).ToArray();
        }

        /// <summary>"#id#" by id, then the full hierarchical name, then the name after the last dot (case-insensitive).</summary>
        private static Place FindPlace(string name, IPetriNet net)
        {
            var pure = name.Substring(name.LastIndexOf('.') + 1);
            var place = net.Places.FirstOrDefault(p => "#" + p.Id + "#" == pure)
                ?? net.Places.FirstOrDefault(p => String.Equals(p.Name, name, StringComparison.CurrentCultureIgnoreCase));
            if (place != null) return place;
            var matches = net.Places.Where(p => String.Equals(p.Name.Substring(p.Name.LastIndexOf('.') + 1), pure, StringComparison.CurrentCultureIgnoreCase)).ToList();
            if (matches.Count != 1)
            {
                throw new FormatException(matches.Count == 0 ? "No possible match for " + name : "More than one place matches " + name);
            }
            return matches[0];
        }
    }
}
