/*
 * Makes AppDebug.DebugLog available in this namespace without changing its behaviour.
 */
namespace Zenlavan
{
    public class DebugLog : AppDebug.DebugLog
    {
    }
}
