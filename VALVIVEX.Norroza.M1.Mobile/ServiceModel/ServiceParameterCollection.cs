using System.Collections.Generic;

namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    /// <summary>
    /// Parameters for querying/preparing the server (name and value).
    /// </summary>

    public class ServiceParameterCollection : Dictionary<string, object>
    {
    }
}
