using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Runtime.InteropServices;

namespace ZendeLia
{
    class ServerEnumerator : IEnumerable
    {
        private ArrayList servers;

        public ServerEnumerator()
        {
            servers = new ArrayList();
            NativeMethods.NETRESOURCE rsrc = new NativeMethods.NETRESOURCE();

            EnumerateServers(
                rsrc,
                NativeMethods.ResourceScope.RESOURCE_GLOBALNET,
                NativeMethods.ResourceType.RESOURCETYPE_DISK,
                NativeMethods.ResourceUsage.RESOURCEUSAGE_CONTAINER,
                NativeMethods.ResourceDisplayType.RESOURCEDISPLAYTYPE_SERVER
            );

            string localMachineName = Environment.MachineName;
            if (!string.IsNullOrWhiteSpace(localMachineName))
            {
                // NOTE: This little block makes sure the local machine name will always
                // appear in the list of computers that can be browsed.
                if (servers.Count == 0 || 
                    !servers.Cast<string>().Contains(localMachineName))
                    servers.Add(localMachineName);
            }
            servers.Sort(StringComparer.OrdinalIgnoreCase);
        }

        public IEnumerator GetEnumerator()
        {
            return servers.GetEnumerator();
        }

        public int Count { get { return servers.Count; } }

        private void EnumerateServers(
            NativeMethods.NETRESOURCE pRsrc,
            NativeMethods.ResourceScope scope,
            NativeMethods.ResourceType type,
            NativeMethods.ResourceUsage usage,
            NativeMethods.ResourceDisplayType displayType
        )
        {

            const uint dwBufferSize = 16384;

            /*
             * Allocate a buffer to receive the names and information about the network resources.
             */
            IntPtr lpBuffer = Marshal.AllocHGlobal((int)dwBufferSize);
            IntPtr lphEnum = IntPtr.Zero;

            /*
             * Start call to WNetEnumResource to list available network resources.
             */
            var retval = NativeMethods.WNetOpenEnum(
                scope,
                type,
                usage,
                pRsrc,
                out lphEnum
            );

            if (retval == NativeMethods.ErrorCodes.NO_ERROR)
            {
                while (true)
                {
                    uint dwResultEnum = 0xFFFFFFFF;
                    /*
                     * Call WNetEnumResource with resulting enumeration handle and a 16K buffer to list the network resources.
                     */
                    uint cbBuffer = dwBufferSize;

                    retval = NativeMethods.WNetEnumResource(
                        lphEnum,
                        ref dwResultEnum,
                        lpBuffer,
                        ref cbBuffer
                    );

                    /*
                     * If the WNetEnumResource function fails because either the dwBuffersize was too small
                     * to contain a single entry, or there are no more entries, then exit the loop.
                     */
                    if (retval != NativeMethods.ErrorCodes.NO_ERROR)
                        break;

                    for (int i = 0; i < dwResultEnum; i++)
                    {
                        Marshal.PtrToStructure(
                            (IntPtr)((ulong)lpBuffer + (ulong)(Marshal.SizeOf(typeof(NativeMethods.NETRESOURCE))) * (ulong)i),
                            pRsrc
                        );

                        if (pRsrc.dwDisplayType == displayType)
                            servers.Add(pRsrc.lpRemoteName.TrimStart(new char[] { '\\' }));

                        /*
                         * Call ourselves recursively
                         */
                        if ((pRsrc.dwUsage & NativeMethods.ResourceUsage.RESOURCEUSAGE_CONTAINER) == NativeMethods.ResourceUsage.RESOURCEUSAGE_CONTAINER)
                            EnumerateServers(pRsrc, scope, type, usage, displayType);
                    }
                }

                /*
                 * Call WNetCloseEnum to end the enumeration.
                 */
                NativeMethods.WNetCloseEnum(lphEnum);
            }
            /*
             * Free memory now
             */
            Marshal.FreeHGlobal(lpBuffer);
        }
    }
}
