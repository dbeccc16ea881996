/*
 * Result of a geocoding call: a location, or a fault with its exception.
 */
using System;


namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    public interface IEncodingResult
    {
        bool Faulted { get; }
        Exception Exception { get; }
        ILocation Location { get; }
    }
}
