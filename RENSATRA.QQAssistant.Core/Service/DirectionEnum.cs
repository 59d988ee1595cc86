namespace RENSATRA.QQAssistant.Core.Service
{
    /// <summary>
    /// The side of the QQ window that the assistant is mounted on.
    /// </summary>
    public enum DirectionEnum
    {
        QQLeft,
        QQRight
    }
}
