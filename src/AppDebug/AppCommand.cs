/// <summary>
/// Debug command namespace (imported by App/OldStartMenu); no command is built here.
/// </summary>
namespace AppDebug.AppCommand
{
}
