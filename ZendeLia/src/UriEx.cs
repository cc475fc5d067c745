using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;

namespace ZendeLia
{
    /// <summary>
    /// URI Extensions
    /// </summary>
    public static class UriEx
    {
        /// <summary>
        /// Resolves a local drive mapping to a UNC path...
        /// </summary>
        public static string FindUncShare(this Uri theItem)
        {
            // Remove file portion of URI.
            if (Path.HasExtension(theItem.LocalPath))
                theItem = new Uri(Path.GetDirectoryName(theItem.LocalPath));
            
            // UNC input is returned directly, unescaped and lower-cased.
            if (theItem.IsUnc)
                return Uri.UnescapeDataString(theItem.LocalPath).ToLower();

            // When several shares cover the folder, the one whose built UNC path has the most
            // segments wins, which is the share rooted highest. Ties keep the first one found.
            string[] shares = theItem.FindUncShares();

            // Attempt to locate share with greatest number of segments in path...
            if (shares.Length > 1)
                return shares.OrderByDescending(item => new Uri(item).Segments.Length).First();

            if (shares.Length == 1)
                return shares[0];

            // Null when no share covers the folder.
            return null;
        }

        /// <summary>
        /// Resolve a UNC path from a local path.
        /// </summary>
        public static string[] FindUncShares(this Uri theItem)
        {
            // Remove file portion of URI.
            if (Path.HasExtension(theItem.LocalPath))
                theItem = new Uri(Path.GetDirectoryName(theItem.LocalPath));

            if (!Uri.UnescapeDataString(theItem.LocalPath).EndsWith("\\"))
                theItem = new Uri(Uri.UnescapeDataString(theItem.LocalPath) + "\\"); // Need trailing "\" to properly match UNC paths

            if (theItem.IsUnc)
                return new[] { Uri.UnescapeDataString(theItem.LocalPath).ToLower() };

            // Do simple drive mapping lookup via WMI to resolve UNC share for drive mapping...
            if (theItem.LocalPath.IndexOf(':') == 1)
            {
                try
                {
                    // For a mapped network drive, ProviderName holds the remote root, and the rest
                    // of the path after "X:" is appended, so Z:\lab\ on \\srv\data gives
                    // \\srv\data\lab\. Local disks have no ProviderName and fall through.
                    using (ManagementObject driveMapping = new ManagementObject(string.Format("Win32_LogicalDisk.DeviceID='{0}'", Uri.UnescapeDataString(theItem.LocalPath).Substring(0, 2))))
                        if (driveMapping["ProviderName"] != null)
                            return new[] { (Convert.ToString(driveMapping["ProviderName"]) + Uri.UnescapeDataString(theItem.LocalPath).Remove(0, 2)).ToLower() };
                }
                catch
                {
                    // There are occasional problems with WMI, can safely ignore these errors...
                }
            }

            ArrayList Shares = new ArrayList();

            // If some other more complicated scenario fails, fall back on slower WMI share query...
            try
            {
                // Type 0 limits the query to disk-drive shares.
                using (ManagementObjectSearcher Searcher = new ManagementObjectSearcher("SELECT Name, Path FROM Win32_Share WHERE Type = 0"))
                {
                    foreach (ManagementObject Share in Searcher.Get())
                    {
                        string localPath = Convert.ToString(Share["Path"]);

                        // Special share resources (like administrators) may not have paths, so we skip these...
                        if (!string.IsNullOrWhiteSpace(localPath))
                        {
                            // Need trailing "\" to properly match UNC paths
                            if (!localPath.EndsWith("\\"))
                                localPath += '\\';

                            // A share whose folder contains the path yields
                            // \\{machine}\{share}\{relative path}. Every match is kept.
                            string shareName = Convert.ToString(Share["Name"]);

                            Uri localShare;

                            // See if local share contains the local path reference that was provided...
                            if (Uri.TryCreate(localPath, UriKind.Absolute, out localShare) && localShare.IsBaseOf(theItem))
                            {
                                // Construct UNC share resources from matching local share...
                                if (Uri.TryCreate("\\\\" + System.Environment.MachineName + "\\" + shareName + "\\" + localShare.MakeRelativeUri(theItem), UriKind.Absolute, out localShare))
                                    Shares.Add(Uri.UnescapeDataString(localShare.LocalPath).ToLower());
                            }
                        }
                    }
                }
            }
            catch
            {
                // There are occasional problems with WMI, can safely ignore these errors...
            }

            // Empty array when nothing matched or WMI failed.
            return (string[])Shares.ToArray(typeof(string));
        }
    }
}
