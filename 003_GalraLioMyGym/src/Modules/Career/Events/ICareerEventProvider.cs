/*
 * Contract exposing the available career events as a get-only List property.
 */
using System.Collections.Generic;

namespace GalraLio.MyGym.Modules.Career.Events{

    public interface ICareerEventProvider {
        List<CareerEvent> AvailableEvents { get; }

    }
}
