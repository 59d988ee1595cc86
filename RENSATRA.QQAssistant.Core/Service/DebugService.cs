/*
 * One static flag, false until some code sets it.
 */
namespace RENSATRA.QQAssistant.Core.Service
{
    public static class DebugService
    {
        public static bool IsDebugging;
    }
}
