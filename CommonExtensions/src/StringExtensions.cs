using System.Diagnostics;
using System.Text.RegularExpressions;

namespace CommonExtensions
{
    public static class StringExtensions
    {
        public static bool IsNullOrWhiteSpace(this string s)
        {
            return string.IsNullOrWhiteSpace(s);
        }

        /// <summary>
        /// "ProposalFooter" becomes "Proposal Footer"; a run of capitals stays together ("XMLFile" becomes "XML File").
        /// </summary>
        public static string SplitCamelCase(this string s)
        {
            if (string.IsNullOrEmpty(s)) return s;
            return Regex.Replace(s, "(?<=[a-z0-9])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", " ");
        }

        /// <summary>
        /// Opens an existing file with the application registered for its type; a missing file or a failed launch does nothing.
        /// </summary>
        public static void OpenFileInDefaultApp(this string filePath)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath)) return;
            filePath.OpenWithShell();
        }

        /// <summary>
        /// Hands a file path or a link to the shell (a link opens in the browser); failures are ignored.
        /// </summary>
        public static void OpenWithShell(this string target)
        {
            if (string.IsNullOrWhiteSpace(target)) return;
            try
            {
                using (Process.Start(new ProcessStartInfo(target) { UseShellExecute = true })) { }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// SHA-256 of the bytes as lower-case hex, used to tell whether a local file matches a stored one.
        /// </summary>
        public static string HashFromBytes(this byte[] bytes)
        {
            return Convert.ToHexStringLower(System.Security.Cryptography.SHA256.HashData(bytes));
        }
    }
}
