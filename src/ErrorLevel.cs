/// <summary>
/// Starts the levels at 1. All is 3, the bitwise OR of Message (1) and Error (2).
/// </summary>
public enum ErrorLevel
{
    ErrorLevel_Message = 1,
    ErrorLevel_Error = 2,
    ErrorLevel_All = 3
}
