using System.Collections.Generic;
using UnityEngine;

namespace GooglePlayGames.BasicApi.Events
{
    /// <summary>
    /// An interface for events.
    /// </summary>
    public interface IEventsClient
    {
        /// <summary>
        /// Fetch all events (event data, not event aggregates).
        /// This method fetches event data that is visible, meaning revealed events will have
        /// both visible as well as revealed event data.
        /// </summary>
        /// <param name="callback">Will be called when the fetch is completed.</param>
        /// <param name="source">The source of data being requested.</param>
        void FetchAllEvents(DataSource source, System.Action<ResponseStatus, List<IEvent>> callback);

        /// <summary>
        /// Fetch an event with the specified event identifier.
        /// </summary>
        /// <param name="callback">Will be called when the fetch is completed.</param>
        /// <param name="source">The source of data being requested.</param>
        /// <param name="eventId">The id of the event being requested.</param>
        void FetchEvent(DataSource source, string eventId, System.Action<ResponseStatus, IEvent> callback);

        /// <summary>
        /// Increments the event with the given value is added to its current value.
        /// </summary>
        /// <param name='eventId'>
        /// The event of the identifier.
        /// </param>
        /// <param name='stepsToIncrement'>
        /// The amount of steps to increment the event by
        /// </param>
        void IncrementEvent(string eventId, uint stepsToIncrement);
    }
}
