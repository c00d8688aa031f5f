namespace DALMELIO.WixBA
{
    /// <summary>
    /// Helpers for checking HRESULT status codes.
    /// </summary>
    internal class Hresult
    {
        /// <summary>
        /// Returns true when the status code does not indicate a failure.
        /// </summary>
        public static bool Succeeded(int status)
        {
            // Any negative status marks a failure; zero and positive values succeed.
            return status >= 0;
        }
    }
}
