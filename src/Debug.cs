/// <summary>
/// Exposes the AppDebug.Debug behaviour under a global name without adding members.
/// </summary>
public class Debug : AppDebug.Debug
{
}
