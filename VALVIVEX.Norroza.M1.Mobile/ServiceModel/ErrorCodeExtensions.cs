namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    /// <summary>
    /// Extension methods of the ErrorCode.
    /// </summary>
    public static class ErrorCodeExtensions
    {
        /// <summary>
        /// Gets the short name of the error code, e.g. "OK" for E200_OK or "Not Found" for E404_Not_Found.
        /// </summary>
        public static string ToShortString(this ErrorCode errorCode)
        {
            // Takes the part after the first underscore, turning "E404_Not_Found" into "Not
            // Found". A name with no underscore, including an undefined value rendered as digits,
            // is returned unchanged.
            string name = errorCode.ToString();
            int index = name.IndexOf('_');
            if (index < 0)
            {
                return name;
            }
            return name.Substring(index + 1).Replace('_', ' ');
        }//end ToShortString
    }//end ErrorCodeExtensions
}//end VALVIVEX.Norroza.M1.Mobile.ServiceModel
