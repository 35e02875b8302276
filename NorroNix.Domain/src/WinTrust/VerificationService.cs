/*
 * Checks a file's signature by calling WinVerifyTrust with the GenericVerifyV2 action. The path is
 * marshalled into unmanaged memory as a WinTrustFileInfo, which a WinTrustData points to. The file
 * is then verified, and a second call closes the verification state. The unmanaged block is freed
 * on every path, and only a zero result counts as valid.
 */
using System;
using System.Runtime.InteropServices;

namespace NorroNix.Domain.WinTrust
{
    /// <summary>
    /// Verifies a file's signature and its chain with WinVerifyTrust, without any UI.
    /// </summary>
    public class VerificationService : IVerificationService
    {
        private static readonly Guid GenericVerifyV2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");

        public bool VerifyFileSignature(string path)
        {
            // Null and empty paths are rejected before any native call.
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            // StructSize tells the API which structure layout it has been given.
            var fileInfo = new WinTrustFileInfo { StructSize = Marshal.SizeOf<WinTrustFileInfo>(), FilePath = path };
            // The native data needs a pointer to the file info, so the info is copied into
            // unmanaged memory that is freed in finally.
            var fileInfoPointer = Marshal.AllocHGlobal(fileInfo.StructSize);

            try
            {
                Marshal.StructureToPtr(fileInfo, fileInfoPointer, false);
                var data = new WinTrustData
                {
                    StructSize = Marshal.SizeOf<WinTrustData>(),
                    UiChoice = 2, // WTD_UI_NONE
                    UnionChoice = 1, // WTD_CHOICE_FILE
                    File = fileInfoPointer,
                    StateAction = 1 // WTD_STATEACTION_VERIFY
                };
                // A local copy is needed because the GUID is passed by ref and the field is
                // readonly.
                var action = GenericVerifyV2;
                var result = WinVerifyTrust(IntPtr.Zero, ref action, ref data);

                // The close call releases the state that the verify call left in StateData; its
                // own result is ignored.
                data.StateAction = 2; // WTD_STATEACTION_CLOSE
                WinVerifyTrust(IntPtr.Zero, ref action, ref data);

                // Zero means the signature and chain verified; any nonzero code, such as for an
                // unsigned or altered file, returns false.
                return result == 0;
            }
            catch (DllNotFoundException)
            {
                // Without wintrust.dll no signature can be verified, so the file counts as unsigned.
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(fileInfoPointer);
            }
        }

        /// <summary>
        /// ExactSpelling binds to the export named exactly WinVerifyTrust, with no A or W suffix
        /// looked up.
        /// </summary>
        [DllImport("wintrust.dll", ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern int WinVerifyTrust(IntPtr hwnd, ref Guid actionId, ref WinTrustData data);

        /// <summary>
        /// Sequential layout keeps the fields in native order, and FilePath marshals as a UTF-16
        /// string pointer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WinTrustFileInfo
        {
            public int StructSize;
            public string FilePath;
            public IntPtr FileHandle;
            public IntPtr KnownSubject;
        }

        /// <summary>
        /// Fields follow the native order; pointers that are not set stay zero.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct WinTrustData
        {
            public int StructSize;
            public IntPtr PolicyCallbackData;
            public IntPtr SipClientData;
            public int UiChoice;
            public int RevocationChecks;
            public int UnionChoice;
            public IntPtr File;
            public int StateAction;
            public IntPtr StateData;
            public IntPtr UrlReference;
            public int ProviderFlags;
            public int UiContext;
            public IntPtr SignatureSettings;
        }
    }
}
