/*
 * Represents a single coloured token, an integer value inside a ColouredSingleTokenType. When the
 * type is ordered, the Value setter wraps the value into the type's range. Instances can be
 * recycled through a static pool: Dispose clears an instance and pushes it, while GetInstance pops
 * one and refills it, or constructs a new one when the pool is empty. Successor and Predecessor
 * return shifted copies for ordered types.
 */
using System;
using System.Collections.Generic;

namespace PetriNetBase.CPN
{
    [Serializable]
    public class ColouredSingleToken:IDisposable
    {
        /// <summary>
        /// Pool and random generator are static and shared by every token.
        /// </summary>
        private static Stack<ColouredSingleToken> oldInsts;
        public static int StackMaxSize { get; set; }
        private static Random rand;

        static ColouredSingleToken()
        {
            oldInsts = new Stack<ColouredSingleToken>();
            rand = new Random();
            StackMaxSize = 50;
        }

        public static ColouredSingleToken GetInstance(ColouredSingleTokenType type, int value)
        {
            if (oldInsts.Count == 0)
            {
                return new ColouredSingleToken(type, value);
            }
            else
            {
                // A pooled instance gets its fields set directly, bypassing the Value setter, so
                // the value is stored as given without wrapping.
                var inst=oldInsts.Pop();
                inst.type = type;
                inst.value = value;
                return inst;
            }

        }

        private static void PushInstance(ColouredSingleToken instance)
        {
            // The pool grows while its count is at most StackMaxSize; otherwise the instance is
            // simply not kept.
            if (oldInsts.Count <= StackMaxSize)
            {
                // A disposed token keeps no type and the value -1; reading ValueString afterwards
                // gives "N/A".
                instance.type = null;
                instance.value = -1;
                oldInsts.Push(instance);
            }

        }

        private ColouredSingleToken()
        {

        }

        public ColouredSingleToken(ColouredSingleTokenType type, int value)
        {
            this.type = type;
            // Goes through the Value setter, which reads type.Ordered, so type must be non-null
            // here.
            this.Value = value;
        }

        public ColouredSingleToken(ColouredSingleTokenType type)
        {
            this.type = type;
            this.value = RandomValue();
        }

        /// <summary>
        /// Random.Next excludes its upper bound, so one above MaxValue is passed; with a range
        /// of 0..3, the result is 0, 1, 2 or 3.
        /// </summary>
        private int RandomValue()
        {
            return rand.Next(type.MinValue, type.MaxValue + 1);
        }
        private ColouredSingleTokenType type;
        public ColouredSingleTokenType TokenType { get { return this.type; } }

        private int value;
        public int Value
        {
            get { return this.value; }
            set
            {
                if (type.Ordered)
                    this.value = this.type.NormalizeValue(value);
                else
                    this.value = value;
            }
        }

        public string ValueString
        {
            get
            {
                if (this.TokenType == null) return "N/A";
                return this.TokenType[Value];
            }
        }

        public void SetValueString(string valstr)
        {
            this.Value = this.TokenType.GetValueOfValueString(valstr);
        }

        public ColouredSingleToken CloneToken()
        {
            // Fields are copied directly, without renormalizing the value.
            return new ColouredSingleToken() { type = this.type, value = this.value };
        }

        public override bool Equals(object obj)
        {
            ColouredSingleToken t = obj as ColouredSingleToken;
            if (t == null) return false;
            // Types are compared with ColouredSingleTokenType.Equals, which looks at names, range
            // and the Ordered flag.
            if (t.Value == this.Value && t.TokenType.Equals(this.TokenType))
                return true;
            return false;
        }

        public override int GetHashCode()
        {
            return this.Value.GetHashCode() * this.TokenType.GetHashCode();
        }

        /// <summary>
        /// For an ordered type 0..3, the successor of 3 is 4, wrapped by the Value setter to 0. For
        /// an unordered type an equal copy is returned.
        /// </summary>
        public ColouredSingleToken Successor()
        {
            ColouredSingleToken succ = this.CloneToken();
            if (this.TokenType.Ordered)
                succ.Value += 1;
            return succ;
        }

        /// <summary>
        /// Mirrors Successor: in an ordered type 0..3, the predecessor of 0 is -1, wrapped to 3.
        /// </summary>
        public ColouredSingleToken Predecessor()
        {
            ColouredSingleToken pred = this.CloneToken();
            if (this.TokenType.Ordered)
                pred.Value -= 1;
            return pred;
        }
        #region IDisposable implementation
        /// <summary>
        /// Returns the instance to the pool, clearing its type and value; it must not be used
        /// afterwards.
        /// </summary>
        public void Dispose()
        {
            PushInstance(this);
        }
        #endregion
    }
}
