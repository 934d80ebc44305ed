/*
 * A Petri net exception fixed to error code 2001, with its message taken from the code table.
 */
namespace PetriNetBase.PNException
{
    public class PNResetException : PetriNetException
    {
        public PNResetException()
            : base(2001)
        {
        }
    }
}
