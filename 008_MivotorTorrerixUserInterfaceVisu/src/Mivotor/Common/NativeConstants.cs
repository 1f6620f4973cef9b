// Call this internal class' constant members with prefix: NativeConstants.

using System;
using System.Runtime.InteropServices;

namespace Mivotor.Common
{
    /// <summary>
    /// Holds Win32 numbers as C# constants, plus flag enums and sequential-layout types, for use in
    /// P/Invoke calls, message handling and window styling. Each group is one multi-name const
    /// declaration, so every name in it shares one integer type. That type changes between groups:
    /// uint, Int32, UInt16 or UInt32. A caller mixing groups, such as OR-ing a uint flag into an
    /// int field, needs an explicit cast. The only derived values are compile-time expressions of
    /// other constants here, so changing a base value also moves everything built from it.
    /// </summary>
    internal static class NativeConstants
    {
        #region Win32 API

        #region Profile API

        /// <summary>
        /// Apart from PT_LOCAL, these are single bits, so a profile type is tested with a bitwise
        /// AND. PT_LOCAL is 0 and has no bit, so it can only be detected by comparing the whole
        /// value with 0.
        /// </summary>
        public const uint
            PT_LOCAL = 0,     // user's profile path
            PT_TEMPORARY = 1, // temp settings directory. deleted when app exits
            PT_ROAMING = 2,   // roaming profile path
            PT_MANDATORY = 4; // mandatory profile path

        #endregion

        #region Errors

        /// <summary>
        /// These are uint so they compare directly with uint status codes. ERROR_MORE_DATA (234) is
        /// the usual signal to grow a buffer and call again, rather than a failure.
        /// </summary>
        public const uint
            ERROR_SUCCESS = 0,
            ERROR_MORE_DATA = 234;

        #endregion
        
        #region Windows Message

        /// <summary>
        /// Mixes message IDs, extended-style bits, SetWindowPos flags, ShowWindow commands and
        /// activation codes in one Int32 group. Because of that, Message.Msg and the WParam values
        /// cast to int compare against them without conversion. WS_EX_NOACTIVATE (0x08000000) still
        /// fits as a positive Int32.
        /// </summary>
        public const Int32
            WM_PAINT = 0x000F,
            WS_EX_NOACTIVATE = 0x08000000,
            SWP_NOSIZE = 0x0001,
            SW_HIDE = 0,       // Window is hidden.
            SW_SHOWNORMAL = 1, // Window is shown normal and activated.
            SW_SHOWNA = 8,     // Window is shown to users, but does not take focus.
            WA_INACTIVE = 0, // WParam value 
            WM_ACTIVATEAPP = 28, // = 0x001C
            WM_WINDOWPOSCHANGING = 70, // = 0x0046
            WM_MOUSEACTIVATE = 33,
            MA_NOACTIVATE = 3,
            MA_NOACTIVATEANDEAT = 4,
            WM_NCACTIVATE = 134,
            WM_KEYDOWN = 256,
            WM_NOTIFY = 78,
            WM_COMMAND = 273,
            WM_USER = 1024,
            WM_REFLECT = 8192,   // #define WM_REFLECT (WM_USER + 0x1c00)
            WM_LBUTTONUP = 514,
            WM_DESTROY = 2,
            WM_ACTIVATE = 6,
            WM_CUT = 0x0300,     // 768
            WM_COPY = 0x0301,    // 769
            WM_PASTE = 0x0302,   // 770
            WM_DRAWCLIPBOARD = 0x308,
            WM_CHANGECBCHAIN=  0x30D; // 781
        /// <summary>
        /// Global-memory allocation flags combine with OR. GMEM_MOVEABLE | GMEM_ZEROINIT gives
        /// 0x0042, and GMEM_FIXED adds nothing because it is 0.
        /// </summary>
        public const int
            GMEM_FIXED = 0x0000,
            GMEM_MOVEABLE = 0x0002,
            GMEM_ZEROINIT = 0x0040;

        #endregion 
        
        #region Animate Window

        /// <summary>
        /// Animation flags combine with OR, for example AW_HIDE | AW_BLEND = 0x00090000. The HOR
        /// and VER direction bits apply to slide and roll animations and have no meaning alongside
        /// AW_BLEND.
        /// </summary>
        public const Int32
            AW_ACTIVATE = 0x00020000,
            AW_BLEND = 0x00080000,
            AW_CENTER = 0x00000010,
            AW_HIDE = 0x00010000,
            AW_HOR_NEGATIVE = 0x00000002,
            AW_HOR_POSITIVE = 0x00000001,
            AW_SLIDE = 0x00040000,
            AW_VER_NEGATIVE = 0x00000008,
            AW_VER_POSITIVE = 0x00000004;

        #endregion
        
        #region Scroll Bars

        /// <summary>
        /// GWL_STYLE is the negative index that selects the style word of a window. Testing (style
        /// &amp; WS_VSCROLL) != 0, that is bit 0x00200000, tells whether the vertical scroll bar
        /// style is set.
        /// </summary>
        public const int
            GWL_STYLE = -16,
            WS_VSCROLL = 0x00200000,
            WS_HSCROLL = 0x00100000;

        #endregion

        #region Win Messages

        /// <summary>
        /// WM_COPYDATA is given in decimal (74, which is 0x4A), unlike the hexadecimal mouse-button
        /// values beside it.
        /// </summary>
        public const int
            WM_RBUTTONDOWN    = 0x204,   // Right mouse button down.
            WM_LBUTTONDOWN    = 0x201,   // Left  mouse button down.
            WM_COPYDATA       = 74;

        #endregion
        
        #region SendMessage Win Messages

        /// <summary>
        /// CB_GETCURSEL is a combo-box message, not a mouse message, even though it is grouped
        /// here. Its value 0x0147 lies outside the 0x0200 mouse range.
        /// </summary>
        public const int
            WM_MOUSEMOVE      = 0x0200,
            WM_MOUSEWHEEL     = 0x020A,  // #if(_WIN32_WINNT >= 0x0400) #define WM_MOUSEWHEEL 0x020A #endif
            WM_MOUSEHOVER     = 0x2A1,
            WM_MOUSELEAVE     = 0x02A3,  // #if(_WIN32_WINNT >= 0x0400) #define WM_MOUSELEAVE 0x02A3 #endif
            WM_PARENTNOTIFY   = 0x0210,    // WM_PARENTNOTIFY 0x210
            CB_GETCURSEL      = 0x0147;

        #endregion
        
        #region Listview Messages
        
        /// <summary>
        /// Each message is built as an offset from LVM_FIRST. LVM_GETHEADER = 0x1000 + 31 = 0x101F
        /// (4127), and LVM_SETITEM = 0x1000 + 76 = 0x104C (4172).
        /// </summary>
        public const Int32
            LVM_FIRST         = 0x1000, // ListView messages
            LVM_GETHEADER     = (LVM_FIRST + 31), // Retrieves the ListView control's header control.
            LVM_SETITEM       = (LVM_FIRST + 76); // Sets some or all of a ListView item's attributes.

        #endregion

        #region Header Messages

        /// <summary>
        /// Offsets from HDM_FIRST give HDM_HITTEST = 0x1206, HDM_GETITEM = 0x120B and HDM_SETITEM =
        /// 0x120C. Changing HDM_FIRST would move all three.
        /// </summary>
        public const Int32
            HDM_FIRST         = 0x1200, // Header messages
            HDM_HITTEST       = (HDM_FIRST + 6),
            HDM_GETITEM       = (HDM_FIRST + 11),
            HDM_SETITEM       = (HDM_FIRST + 12);

        #endregion
        
        #region Header Format Flags

        /// <summary>
        /// HDI_* values choose which header-item fields are valid, and HDF_* values go into the
        /// item's format field. The alignment values 0, 1 and 2 are read out with fmt &amp;
        /// HDF_JUSTIFYMASK (0x0003), not tested as bits. A sorted text column, for example, uses
        /// HDF_STRING | HDF_SORTUP = 0x4400.
        /// </summary>
        public const Int32
            HDI_WIDTH         = 0x0001,
            HDI_TEXT          = 0x0002,
            HDI_FORMAT        = 0x0004,
            HDI_BITMAP        = 0x0010,
            HDI_IMAGE         = 0x0020,
            HDF_LEFT          = 0x0000, // Horizontal alignment flags for items.
            HDF_RIGHT         = 0x0001,
            HDF_CENTER        = 0x0002, // Text is centered.
            HDF_JUSTIFYMASK   = 0x0003,
            HDF_RTLREADING    = 0x0004,
            HDF_STRING        = 0x4000, // /* The text string is in the member specified by the pszText.
            HDF_BITMAP        = 0x2000, // /* The image is in the item specified by this item's hbm. //
            HDF_BITMAP_ON_RIGHT = 0x1000, // /* The image appears on right middle of the Item.
            HDF_IMAGE         = 0x0800, // The image is in list specified in this list item's index.
            HDF_SORTUP        = 0x0400, // /* The sort order for an item.
            HDF_SORTDOWN      = 0x0200;

        #endregion 
        
        #region File System APIs

        // Part of SHx_SHFILEOPSTRUCT.
        public const UInt32
            FO_MOVE = 0x0001,
            FO_COPY = 0x0002,
            FO_DELETE = 0x0003,
            FO_RENAME = 0x0004;

        /// <summary>
        /// Typed UInt16 to match the 16-bit flags field of the shell file-operation structure. A
        /// quiet delete without prompts could use FOF_SILENT | FOF_NOCONFIRMATION | FOF_NOERRORUI =
        /// 0x0414.
        /// </summary>
        public const UInt16
            FOF_MULTIDESTFILES = 0x0001,
            FOF_CONFIRMMOUSE = 0x0002,
            FOF_SILENT = 0x0004,
            FOF_RENAMEONCOLLISION = 0x0008,
            FOF_NOCONFIRMATION = 0x0010,
            FOF_WANTMAPPINGHANDLE = 0x0020,
            FOF_ALLOWUNDO = 0x0040,
            FOF_FILESONLY = 0x0080,
            FOF_SIMPLEPROGRESS = 0x0100,
            FOF_NOCONFIRMMKDIR = 0x0200,
            FOF_NOERRORUI = 0x0400,
            FOF_NOCOPYSECURITYATTRIBS = 0x0800,
            FOF_NORECURSION = 0x1000,
            FOF_NO_CONNECTED_ELEMENTS = 0x2000,
            FOF_WANTNUKEWARNING = 0x4000,
            FOF_NORECURSEREPARSE = 0x8000;

        /// <summary>
        /// 128 is 0x80. It stands for "no other attributes" and so is normally passed on its own
        /// rather than combined.
        /// </summary>
        public const Int32
            FILE_ATTRIBUTE_NORMAL = 128; // /* No other attributes are defined.
        #region File Attribute and Image Handling

        // Part of SHx_FILEINFO.      
        //  Retrieve the handle to the icon that represents the file and the name of the file. 
        public const UInt32
            SHGFI_ICON = 0x100,
            SHGFI_LARGEICON = 0x0,
            SHGFI_SMALLICON = 0x1;
        
        #endregion

        #endregion
        #region Folderbrowser

        /// <summary>
        /// Values 1 to 5 are notifications that arrive in the browse-dialog callback. Values from
        /// 1124 up are messages sent to the dialog, equal to WM_USER (1024) plus 100 to 106; for
        /// example BFFM_SETSELECTIONW = 1024 + 103 = 1127.
        /// </summary>
        public const Int32
            BFFM_INITIALIZED = 1,
            BFFM_SELCHANGED = 2,   
            BFFM_VALIDATEFAILEDA = 3,
            BFFM_VALIDATEFAILEDW = 4,
            BFFM_IUNKNOWN = 5,
            BFFM_SETSTATUSTEXTA = 1124,
            BFFM_ENABLEOK = 1125,
            BFFM_SETSELECTIONA = 1126,
            BFFM_SETSELECTIONW = 1127,
            BFFM_SETSTATUSTEXTW = 1128,
            BFFM_SETOKTEXT = 1129,
            BFFM_SETEXPANDED = 1130;

        /// <summary>
        /// These two share the browse-info flags field with the UInt32 group below, but are
        /// declared as uint here.
        /// </summary>
        public const uint
            BIF_RETURNONLYFSDIRS = 0x00000001,  // For finding a folder to start document searching
            BIF_DONTGOBELOWDOMAIN = 0x00000002;  // For starting the Find Computer


        /// <summary>
        /// Browse-dialog option bits combine with OR. BIF_USENEWUI already contains BIF_EDITBOX, so
        /// adding BIF_EDITBOX to it changes nothing.
        /// </summary>
        public const UInt32
                BIF_STATUSTEXT = 0x0004,
                BIF_RETURNFSANCESTORS = 0x0008,
                BIF_EDITBOX = 0x0010,
                BIF_VALIDATE = 0x0020,
                BIF_NEWDIALOGSTYLE = 0x0040,
                BIF_USENEWUI = 0x00000050, //  BIF_NEWDIALOGSTYLE | BIF_EDITBOX
                BIF_BROWSEINCLUDEURLS = 0x0080,
                BIF_UAHINT = 0x0100,
                BIF_NONEWFOLDERBUTTON = 0x0200,
                BIF_NOTRANSLATETARGETS = 0x0400,
                BIF_BROWSEFORCOMPUTER = 0x1000,
                BIF_BROWSEFORPRINTER = 0x2000,
                BIF_BROWSEINCLUDEFILES = 0x4000,
                BIF_SHAREABLE = 0x8000; // For Automation clients only. 
        /// <summary>
        /// MM_ANISOTROPIC is the mapping mode that lets the x and y axes scale independently.
        /// </summary>
        public const Int32
            MM_ANISOTROPIC = 8;
        #endregion
       
        #region Flash Window 

        /// <summary>
        /// FLASHW_TIMERNOFG (0x0C) is FLASHW_TIMER (0x04) plus a 0x08 bit that no other constant
        /// here names.
        /// </summary>
        public const UInt32
            FLASHW_STOP = 0, /* The system halts flashing the window to its original state. */
            FLASHW_CAPTION = 0x00000001, /* Flash the window caption. */
            FLASHW_TRAY = 0x00000002,  /* Flash the taskbar button. */
            FLASHW_ALL = 0x00000003, /* Flash both the window caption and taskbar button.  This is equivalent to setting the FLASHW_CAPTION | FLASHW_TRAY flags. */
            FLASHW_TIMER = 0x00000004, /* Flash continuously until the window comes to the foreground. */
            FLASHW_TIMERNOFG = 0x0000000C; /*Flash continuously until the window comes to the foreground.*/
        #endregion
        #region  Constants WH_* and HC_* used by the untility method GetHookName (alias HookType enumeration in winuser.h)

        //declare Hook constants
        public const Int32
            WH_JOURNALRECORD   = 0,
            WH_JOURNALPLAYBACK = 1,
            WH_KEYBOARD        = 2,
            WH_GETMESSAGE      = 3,
            WH_CALLWNDPROC     = 4,
            WH_CBT             = 5,
            WH_SYSMSGFILTER    = 6,
            WH_MOUSE           = 7,
            WH_HARDWARE        = 8,
            WH_DEBUG           = 9,
            WH_SHELL           = 10,
            WH_FOREGROUNDIDLE  = 11,
            WH_CALLWNDPROCRET  = 12,
            WH_KEYBOARD_LL     = 13,
            WH_MOUSE_LL        = 14,
            HC_ACTION          = 0;

        #endregion 

        #region Windows Tokens

        /// <summary>
        /// TOKEN_ALL_ACCESS_P comes to 0x000F0000 | 0xFF = 0x000F00FF. TOKEN_ADJUST_SESSIONID
        /// (0x100) is declared but left out of that OR, so it is not part of the combined mask.
        /// </summary>
        public const UInt32
             STANDARD_RIGHTS_REQUIRED = 0x000F0000,
             TOKEN_ASSIGN_PRIMARY = 0x00000001,
             TOKEN_DUPLICATE = 0x00000002,
             TOKEN_IMPERSONATE = 0x00000004,
             TOKEN_QUERY = 0x00000008,
             TOKEN_QUERY_SOURCE = 0x00000010,
             TOKEN_ADJUST_PRIVILEGES = 0x00000020,
             TOKEN_ADJUST_GROUPS = 0x00000040,
             TOKEN_ADJUST_DEFAULT = 0x00000080,
             TOKEN_ADJUST_SESSIONID = 0x00000100,

             TOKEN_ALL_ACCESS_P =
                 (STANDARD_RIGHTS_REQUIRED |
                  TOKEN_ASSIGN_PRIMARY |
                  TOKEN_DUPLICATE |
                  TOKEN_IMPERSONATE |
                  TOKEN_QUERY |
                  TOKEN_QUERY_SOURCE |
                  TOKEN_ADJUST_PRIVILEGES |
                  TOKEN_ADJUST_GROUPS |
                  TOKEN_ADJUST_DEFAULT);


        #endregion

        #region Errors

        /// <summary>
        /// Int32-typed counterparts to the uint error group above. ERROR_INSUFFICIENT_BUFFER (122)
        /// again signals "retry with the larger size the call reported".
        /// </summary>
        public const int
            NO_ERROR = 0,
            ERROR_INSUFFICIENT_BUFFER = 122;

        #endregion

        #region Native Structures

        /// <summary>
        /// A class with sequential layout, so it is marshaled by reference and its fields go onto
        /// native memory in declaration order. Reordering or retyping a field would misread every
        /// field after it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class QueryServiceConfiguration // QUERY_SERVICE_CONFIG
        {
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 dwServiceType;
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 dwStartType;
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 dwErrorControl;
            /// <summary>
            /// LPWStr fields are marshaled from pointers to null-terminated UTF-16 strings in the
            /// native buffer.
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public String lpBinaryPathName;
            [MarshalAs(UnmanagedType.LPWStr)]
            public String lpLoadOrderGroup;
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 dwTagID;
            [MarshalAs(UnmanagedType.LPWStr)]
            public String lpDependencies;
            [MarshalAs(UnmanagedType.LPWStr)]
            public String lpServiceStartName;
            [MarshalAs(UnmanagedType.LPWStr)]
            public String lpDisplayName;
        }

        #endregion

        #region Structures 

        /// <summary>
        /// The four specific rights Delete, ReadControl, WriteDac and WriteOwner sum to 0x000F0000,
        /// which is StandardRightsRequired.
        /// </summary>
        [Flags]
        public enum AccessMask : uint
        {
            Delete = 0x00010000,
            ReadControl = 0x00020000,
            WriteDac = 0x00040000,
            WriteOwner = 0x00080000,
            StandardRightsRequired = 0x000f0000,
            /// <summary>
            /// StandardRightsRead, StandardRightsWrite and StandardRightsExecute all equal
            /// ReadControl (0x00020000). OR-ing any of them together yields that same single bit.
            /// </summary>
            StandardRightsRead = 0x00020000,
            StandardRightsWrite = 0x00020000,
            StandardRightsExecute = 0x00020000,
            AccessSystemSecurity = 0x01000000
        }

        /// <summary>
        /// Each member is a distinct single bit, so policy rights are combined with OR; for example
        /// POLICY_LOOKUP_NAMES | POLICY_CREATE_ACCOUNT = 0x810.
        /// </summary>
        public enum LSA_AccessPolicy : long
        {
            //
            // Account rights
            //

            POLICY_VIEW_LOCAL_INFORMATION = 0x00000001L,
            POLICY_VIEW_AUDIT_INFORMATION = 0x00000002L,
            POLICY_GET_PRIVATE_INFORMATION = 0x00000004L,
            POLICY_TRUST_ADMIN = 0x00000008L,
            POLICY_CREATE_ACCOUNT = 0x00000010L,
            POLICY_CREATE_SECRET = 0x00000020L,
            POLICY_CREATE_PRIVILEGE = 0x00000040L,
            POLICY_SET_DEFAULT_QUOTA_LIMITS = 0x00000080L,
            POLICY_SET_AUDIT_REQUIREMENTS = 0x00000100L,
            POLICY_AUDIT_LOG_ADMIN = 0x00000200L,
            POLICY_SERVER_ADMIN = 0x00000400L,
            POLICY_LOOKUP_NAMES = 0x00000800L,
            POLICY_NOTIFICATION = 0x00001000L
        }

        /// <summary>
        /// Length is normally set to the marshaled size of this struct before it is passed to a
        /// native call.
        /// </summary>
        public struct LSA_OBJECT_ATTRIBUTES
        {
            public Int32 Length;
            public IntPtr RootDirectory;
            public LSA_UNICODE_STRING ObjectName;
            public UInt32 Attributes;
            public IntPtr SecurityDescriptor;
            public IntPtr SecurityQualityOfService;
        }

        /// <summary>
        /// Length and MaximumLength count bytes, not characters, so a 5-character UTF-16 name has
        /// Length 10. Buffer need not end in a null character.
        /// </summary>
        public struct LSA_UNICODE_STRING
        {
            public UInt16 Length;
            public UInt16 MaximumLength;
            public IntPtr Buffer;
        }

        /// <summary>
        /// Numbering starts at 1 and then rises by one, so SidTypeComputer is 9.
        /// </summary>
        public enum SID_NAME_USE : int
        {
            SidTypeUser = 1,
            SidTypeGroup,
            SidTypeDomain,
            SidTypeAlias,
            SidTypeWellKnownGroup,
            SidTypeDeletedAccount,
            SidTypeInvalid,
            SidTypeUnknown,
            SidTypeComputer
        }

        [Flags]
        public enum ScmAccess : uint
        {
            StandardRightsRequired = 0x000F0000,
            ScManagerConnect = 0x00001,
            ScManagerCreateService = 0x00002,
            ScManagerEnumerateService = 0x00004,
            ScManagerLock = 0x00008,
            ScManagerQueryLockStatus = 0x00010,
            ScManagerModifyBootConfig = 0x00020,
            /// <summary>
            /// 0xF003F is StandardRightsRequired (0xF0000) plus all six ScManager bits (0x01
            /// through 0x20, which sum to 0x3F).
            /// </summary>
            ScManagerAllAccess = 0xF003F
        }

        /// <summary>
        /// Sequential layout means field order and widths must stay exactly as declared for the
        /// native memory to line up.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SecurityDescriptor
        {
            public byte revision;
            public byte size;
            public short control;
            public IntPtr owner;
            public IntPtr group;
            public IntPtr sacl;
            public IntPtr dacl;
        }

        [Flags]
        public enum ServiceAccess : uint
        {
            ServiceQueryConfig = 0x00001,
            ServiceChangeConfig = 0x00002,
            ServiceQueryStatus = 0x00004,
            ServiceEnumerateDependents = 0x00008,
            ServiceStart = 0x00010,
            ServiceStop = 0x00020,
            ServicePauseContinue = 0x00040,
            ServiceInterrogate = 0x00080,
            ServiceUserDefinedControl = 0x00100,
            /// <summary>
            /// 0xF01FF is StandardRightsRequired plus every service-specific bit from 0x001 through
            /// 0x100, which sum to 0x1FF.
            /// </summary>
            ServiceAllAccess = 0xF01FF,
            /// <summary>
            /// 0x2008D is ReadControl | ServiceInterrogate | ServiceEnumerateDependents |
            /// ServiceQueryStatus | ServiceQueryConfig (0x20000 + 0x80 + 0x08 + 0x04 + 0x01).
            /// </summary>
            GenericRead = 0x2008D,
            /// <summary>
            /// 0x20002 is ReadControl | ServiceChangeConfig.
            /// </summary>
            GenericWrite = 0x20002,
            /// <summary>
            /// 0x20170 is ReadControl | ServiceUserDefinedControl | ServicePauseContinue |
            /// ServiceStop | ServiceStart (0x20000 + 0x100 + 0x40 + 0x20 + 0x10).
            /// </summary>
            GenericExecute = 0x20170,
            AccessSystemSecurity = 0x01000000,
            Delete = 0x00010000,
            ReadControl = 0x00020000,
            WriteDac = 0x00040000,
            WriteOwner = 0x00080000
        }

        public enum ServiceError : int
        {
            ServiceErrorIgnore = 0,
            ServiceErrorNormal = 1,
            ServiceErrorSevere = 2,
            ServiceErrorCritical = 3
        }

        public enum ServiceParameter : uint
        {
            /// <summary>
            /// 0xFFFFFFFF equals uint.MaxValue. It is passed in a service-configuration field to
            /// leave that setting as it is.
            /// </summary>
            ServiceNoChange = 0xFFFFFFFF
        }

        /// <summary>
        /// Plain sequential codes rather than bits, so exactly one value is used at a time.
        /// </summary>
        public enum ServiceStart : uint
        {
            ServiceBootStart = 0,
            ServiceSystemStart = 1,
            ServiceAutoStart = 2,
            ServiceDemandStart = 3,
            ServiceDisabled = 4
        }

        /// <summary>
        /// The process-type bits combine with ServiceInteractiveProcess, for example
        /// ServiceWin32OwnProcess | ServiceInteractiveProcess = 0x110.
        /// </summary>
        [Flags]
        public enum ServiceType : uint
        {
            ServiceKernelDriver = 0x00000001,
            ServiceFileSystemDriver = 0x00000002,
            ServiceWin32OwnProcess = 0x00000010,
            ServiceWin32ShareProcess = 0x00000020,
            ServiceInteractiveProcess = 0x00000100
        }
        #endregion
        #endregion
    }
}
