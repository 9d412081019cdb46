using System.Text.RegularExpressions;

/// <summary>
/// This class will be used by other Auth Screen's to validate that a user entered a proper email.
/// </summary>
public static class EmailValidator
{
    /// <summary>
    /// The domain must be dotted labels ending in two or more letters, or four dot-separated groups
    /// of one to three digits with no range check.
    /// </summary>
    const string _validEmailPattern = @"^[\w!#$%&'*+\-/=?\^_`{|}~]+(\.[\w!#$%&'*+\-/=?\^_`{|}~]+)*@((([\-\w]+\.)+[a-zA-Z]{2,})|(([0-9]{1,3}\.){3}[0-9]{1,3}))$";

    /// <summary>
    /// Check if valid email format. 
    /// </summary>
    public static bool IsEmailValid(string email)
    {
        // Regex.IsMatch throws ArgumentNullException for a null email.
        return Regex.IsMatch(email, _validEmailPattern);
    }
}
