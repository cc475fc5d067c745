/*
 * Copies a SecureString into a managed string through an unmanaged Unicode buffer, which the
 * finally block zeroes and frees. Null, empty or failing input gives "".
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace ZendeLia
{
    public static class SecureStringEx
    {
        public static string Decrypt(this SecureString theSecureString)
        {
            if (theSecureString == null || theSecureString.Length == 0)
                return "";

            var pointer = IntPtr.Zero;
            try
            {
                pointer = Marshal.SecureStringToGlobalAllocUnicode(theSecureString);
                return Marshal.PtrToStringUni(pointer);
            }
            catch { return ""; }
            finally { Marshal.ZeroFreeGlobalAllocUnicode(pointer); }
        }

    }
}
