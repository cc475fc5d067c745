/*
 * Collects the Win32 constants, enumerations, structures and P/Invoke declarations that the
 * program uses for several jobs: enumerating network resources, formatting rich-edit text, reading
 * and writing INI files, detecting idle time, finding, sizing and messaging windows, and reading
 * visual themes. Nothing here holds state. Every member is a constant, a type or a static extern
 * that maps straight onto a function in kernel32, user32, Mpr or uxtheme.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace ZendeLia
{
    internal class NativeMethods
    {
        #region Constants

        /// <summary>
        /// CFE_LINK is the effect bit set in dwEffects, while CFM_LINK is the mask bit in dwMask
        /// that tells the control the link effect is valid; both carry 0x20.
        /// </summary>
        public const uint CFE_LINK = 0x0020u;
        public const uint CFM_LINK = 0x00000020u;
        /// <summary>
        /// WM_USER is 0x0400, so EM_GETCHARFORMAT is 1082 and EM_SETCHARFORMAT is 1092; C# resolves
        /// WM_USER even though it is declared further down.
        /// </summary>
        public const int EM_GETCHARFORMAT = WM_USER + 58;
        public const int EM_SETCHARFORMAT = WM_USER + 68;
        /// <summary>
        /// NETRESOURCE holds four 4-byte enum fields and four string pointers, so with 4-byte
        /// pointers its native size is 4*4 + 4*4 = 32 bytes.
        /// </summary>
        public const int NETRESOURCE_SIZE = 32;
        /// <summary>
        /// Passed as wParam with EM_SETCHARFORMAT so the format applies to the current selection
        /// only.
        /// </summary>
        public const int SCF_SELECTION = 0x1;
        public const int WM_USER = 0x0400;

        #endregion

        #region Enumerations

        /// <summary>
        /// Only the two results the enumeration calls are compared against are named; any other
        /// Win32 error still comes back, as an unnamed value of this enum.
        /// </summary>
        public enum ErrorCodes
        {
            NO_ERROR = 0,
            ERROR_NO_MORE_ITEMS = 259
        }

        public enum ResourceDisplayType : uint
        {
            RESOURCEDISPLAYTYPE_GENERIC       = 0x0000,
            RESOURCEDISPLAYTYPE_DOMAIN        = 0x0001,
            RESOURCEDISPLAYTYPE_SERVER        = 0x0002,
            RESOURCEDISPLAYTYPE_SHARE         = 0x0003,
            RESOURCEDISPLAYTYPE_FILE          = 0x0004,
            RESOURCEDISPLAYTYPE_GROUP         = 0x0005,
            RESOURCEDISPLAYTYPE_NETWORK       = 0x0006,
            RESOURCEDISPLAYTYPE_ROOT          = 0x0007,
            RESOURCEDISPLAYTYPE_SHAREADMIN    = 0x0008,
            RESOURCEDISPLAYTYPE_DIRECTORY     = 0x0009,
            RESOURCEDISPLAYTYPE_TREE          = 0x000a,
            RESOURCEDISPLAYTYPE_NDSCONTAINER  = 0x000b
        }

        public enum ResourceScope : uint
        {
            RESOURCE_CONNECTED  = 0x0001,
            RESOURCE_GLOBALNET  = 0x0002,
            RESOURCE_REMEMBERED = 0x0003,
            RESOURCE_RECENT     = 0x0004,
            RESOURCE_CONTEXT    = 0x0005
        }

        public enum ResourceType : uint
        {
            RESOURCETYPE_ANY      = 0x0,
            RESOURCETYPE_DISK     = 0x1,
            RESOURCETYPE_PRINT    = 0x2,
            RESOURCETYPE_RESERVED = 0x3
        }

        /// <summary>
        /// These usage values are bit flags and may be ORed together.
        /// </summary>
        public enum ResourceUsage : uint
        {
            RESOURCEUSAGE_CONNECTABLE   = 0x00000001,
            RESOURCEUSAGE_CONTAINER     = 0x00000002,
            RESOURCEUSAGE_NOLOCALDEVICE = 0x00000004,
            RESOURCEUSAGE_SIBLING       = 0x00000008,
            RESOURCEUSAGE_ATTACHED      = 0x00000010,
            /// <summary>
            /// Combines 0x1, 0x2 and 0x10 into 0x13, so NOLOCALDEVICE and SIBLING are left out.
            /// </summary>
            RESOURCEUSAGE_ALL = (RESOURCEUSAGE_CONNECTABLE | RESOURCEUSAGE_CONTAINER | RESOURCEUSAGE_ATTACHED)
        }

        #endregion

        #region Structures

        /// <summary>
        /// Declared as a class so it can be passed by reference to WNetOpenEnum, where a null
        /// instance is also accepted; with no CharSet given its strings marshal as ANSI, matching
        /// the A entry points below.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class NETRESOURCE
        {
            public ResourceScope dwScope;
            public ResourceType dwType;
            public ResourceDisplayType dwDisplayType;
            public ResourceUsage dwUsage;
            public string lpLocalName;
            public string lpRemoteName;
            public string lpComment;
            public string lpProvider;
        }

        /// <summary>
        /// C# structs default to sequential layout. The rich-edit control reads cbSize to tell
        /// which format structure it received, so cbSize must hold the marshaled size of this
        /// struct.
        /// </summary>
        public struct CHARFORMAT2_STRUCT
        {
            public uint cbSize;
            public uint dwMask;
            public uint dwEffects;
            public int yHeight;
            public int yOffset;
            public int crTextColor;
            public byte bCharSet;
            public byte bPitchAndFamily;
            /// <summary>
            /// Marshaled inline as a fixed block of 32 elements rather than as a pointer, which
            /// keeps the offsets of the fields after it in place.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public char[] szFaceName;
            public ushort wWeight;
            public ushort sSpacing;
            public int crBackColor; // Color.ToArgb() -> int
            public int lcid;
            public int dwReserved;
            public short sStyle;
            public short wKerning;
            public byte bUnderlineType;
            public byte bAnimation;
            public byte bRevAuthor;
            public byte bReserved1;
        }

        /// <summary>
        /// Sent with WM_COPYDATA through the matching SendMessage overload; cbData is the byte
        /// count of the block lpData points to, and dwData is passed along unchanged.
        /// </summary>
        public struct COPYDATASTRUCT
        {
            public System.IntPtr dwData;
            public int cbData;
            public System.IntPtr lpData;
        }

        /// <summary>
        /// cbSize must be set to the struct size, 8 bytes, before GetLastInputInfo fills dwTime
        /// with the tick count of the last input; subtracting it from GetTickCount as unsigned
        /// values gives idle milliseconds even across a tick-count wrap.
        /// </summary>
        public struct LASTINPUTINFO
        {
            public uint cbSize;
            public uint dwTime;
        }

        /// <summary>
        /// Filled by GetWindowRect in screen coordinates; width is Right - Left and height is
        /// Bottom - Top, the values MoveWindow takes.
        /// </summary>
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }
        #endregion

        #region  Enumeration delegates

        /// <summary>
        /// Called once per top-level window of the thread; returning false stops EnumThreadWindows
        /// early, and the delegate must stay referenced until that call returns.
        /// </summary>
        public delegate bool EnumThreadWndProc(System.IntPtr hWnd, System.IntPtr lp);
        #endregion

        #region Methods

        [DllImport("kernel32.dll")]
        public static extern int GetCurrentThreadId();

        /// <summary>
        /// Copies at most nSize characters, including the terminating NUL, into lpReturnString and
        /// returns the count copied; lpDefault is used when the key is missing, so nSize should not
        /// exceed the StringBuilder's capacity.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern uint GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnString, uint nSize, string lpFilename);

        [DllImport("kernel32.dll")]
        public static extern uint GetTickCount();

        [DllImport("kernel32.dll")]
        public static extern bool WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFilename);

        /// <summary>
        /// The handle from WNetOpenEnum is passed to WNetEnumResource until it returns
        /// ERROR_NO_MORE_ITEMS, and it must then be released here.
        /// </summary>
        [DllImport("Mpr.dll")]
        public static extern ErrorCodes WNetCloseEnum(System.IntPtr hEnum);

        /// <summary>
        /// lpcCount carries the number of entries wanted in and the number returned out; the buffer
        /// receives NETRESOURCE records followed by the strings they point to.
        /// </summary>
        [DllImport("Mpr.dll", EntryPoint = "WNetEnumResourceA")]
        public static extern ErrorCodes WNetEnumResource(System.IntPtr hEnum, ref uint lpcCount, System.IntPtr buffer, ref uint lpBufferSize);

        [DllImport("Mpr.dll", EntryPoint = "WNetOpenEnumA")]
        public static extern ErrorCodes WNetOpenEnum(ResourceScope dwScope, ResourceType dwType, ResourceUsage dwUsage, NETRESOURCE p, out System.IntPtr lphEnum);


        [DllImport("user32.dll")]
        public static extern bool DestroyIcon(System.IntPtr hIcon);

        [DllImport("user32.dll")]
        public static extern bool EnumThreadWindows(int tid, EnumThreadWndProc callback, System.IntPtr lp);

        /// <summary>
        /// Copies at most buflen characters of the window class name into buffer and returns the
        /// count copied, or 0 on failure.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int GetClassName(System.IntPtr hWnd, StringBuilder buffer, int buflen);

        [DllImport("user32.dll")]
        public static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);

        [DllImport("user32.dll")]
        public static extern bool GetWindowRect(System.IntPtr hWnd, out RECT rc);

        [DllImport("user32.dll")]
        public static extern bool MoveWindow(System.IntPtr hWnd, int x, int y, int w, int h, bool repaint);

        [DllImport("user32.dll")]
        public static extern int SetClassLong(System.IntPtr hwnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll")]
        public static extern int GetClassLong(System.IntPtr hwnd, int nIndex);

        [DllImport("user32.dll")]
        public static extern System.IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        public static extern bool ShowWindow(System.IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// The three SendMessage overloads differ only in how lParam is marshaled: as a raw
        /// pointer, as a COPYDATASTRUCT passed by address, or as a string converted to UTF-16.
        /// </summary>
        [DllImport("user32.dll", CharSet=CharSet.Auto, SetLastError = true)]
        public static extern System.IntPtr SendMessage(System.IntPtr hwnd, uint Msg, System.IntPtr wParam, System.IntPtr lParam);

        [DllImport("user32.dll", CharSet=CharSet.Auto, SetLastError = true)]
        public static extern System.IntPtr SendMessage(System.IntPtr hwnd, uint Msg, System.IntPtr wParam, ref COPYDATASTRUCT cdStruct);

        [DllImport("user32.dll", CharSet=CharSet.Unicode)]
        public static extern System.IntPtr SendMessage(System.IntPtr hwnd, int Msg, System.IntPtr wParam, string lParam);

        /// <summary>
        /// Each max-characters argument should equal the capacity of its StringBuilder so that the
        /// theme file, color and size names fit.
        /// </summary>
        [DllImport("uxtheme.dll",CharSet=CharSet.Auto)]
        public static extern int GetCurrentThemeName(StringBuilder pszThemeFileName, int dwMaxNameChars, StringBuilder pszColorBuff, int dwMaxColorChars, StringBuilder pszSizeBuff, int cchMaxSizeChars);

        [DllImport("uxtheme.dll", CharSet=CharSet.Unicode)]
        public static extern int SetWindowTheme(System.IntPtr hWnd, string appname, string idlist);
        #endregion
    }
}
