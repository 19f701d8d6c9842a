namespace BelvaRel
{
    /// <summary>
    /// Keeps user-given names out of the logs in full.
    /// </summary>
    public class SafeUILogger
    {
        /// <summary>
        /// Keeps the first and last character and masks the rest with '*'; names of two characters
        /// or fewer keep only the first.
        /// </summary>
        public static string SimplifyName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }
            if (name.Length <= 2)
            {
                return name.Substring(0, 1) + new string('*', name.Length - 1);
            }
            return name.Substring(0, 1) + new string('*', name.Length - 2) + name.Substring(name.Length - 1);
        }
    }
}
