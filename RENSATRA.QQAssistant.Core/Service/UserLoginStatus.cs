namespace RENSATRA.QQAssistant.Core.Service
{
    public enum UserLoginStatus
    {
        OK,
        UserOrPassError,
        AccountExpress,
        Lock,
        Casenumber,
        NetworkError,
        NotDefined,
        NullUserName,
        EmptyPassword,
        NullUserNameOrNullPassword
    }

    public enum LoginOutCauses
    {
        AccountExpress,
        SecurityChanged,
        SessionClosed
    }

    public delegate void LoginOutHandle(LoginOutCauses OutCode);

    /// <summary>
    /// A customer (kehu) that another agent (kefu) holds, so this agent cannot talk to them.
    /// </summary>
    public delegate void NoAccessHandle(string kehuNick, long kehuQQ, string kefuName, string kefuNum);
}
