/*
 * Declares an internal exception type that carries no message or data.
 */
using System;

namespace MDDAnalysisComponent.Common
{ 
    class DeprecatedException : Exception
    {
        public DeprecatedException() { }
    }


}
