/// <summary>
/// The service's failure codes that sign-in tells apart: HR_E_LOGON_FAILED and
/// HR_E_USERNAME_PASSWORD_DOESNT_MATCH.
/// </summary>
public enum HResults
{
    WrongUserError = unchecked((int)0x80040001),
    WrongPasswordError = unchecked((int)0x80041011)
}
