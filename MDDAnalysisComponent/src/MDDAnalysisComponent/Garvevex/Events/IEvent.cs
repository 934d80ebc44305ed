/*
 * Base event contract exposing two integer bounds, Top and Bot.
 */
namespace MDDAnalysisComponent.Garvevex.Events
{
    public interface IEvent
    {
        int Top { get;  }
        int Bot { get; }
    }
}
