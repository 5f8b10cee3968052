using System;
using System.Security.Cryptography;
using System.Text;

public static class StringUtil
{
    /// <summary>
    /// Null-safe: two nulls are equal, a null never equals a string.
    /// </summary>
    public static bool IsEqualToIgnoreCase(string a, string b)
    {
        return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// 32 lowercase hex characters of the MD5 of the UTF-8 bytes; a null input hashes as empty.
    /// </summary>
    public static string GetMd5Hash(string input)
    {
        using (MD5 md5 = MD5.Create())
        {
            byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input ?? string.Empty));
            StringBuilder sb = new StringBuilder();
            foreach (byte b in hash)
            {
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
