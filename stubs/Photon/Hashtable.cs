// Stand-in for Photon's ExitGames.Client.Photon.Hashtable: a plain dictionary of property keys to values.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
    }
}
