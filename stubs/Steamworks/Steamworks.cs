// Stands for the Steamworks.NET types that SteamController declares (CallResult<T>, NumberOfCurrentPlayers_t):
// empty, as nothing calls them.
namespace Steamworks
{
    public class CallResult<T>
    {
    }

    public struct NumberOfCurrentPlayers_t
    {
    }
}
