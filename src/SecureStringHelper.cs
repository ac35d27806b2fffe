/*
 * Copies a SecureString's characters into a pinned managed string that callers read as
 * UnsecureString. It zeroes that string in place when the value is replaced or the helper is
 * disposed. Setting SecureString runs UpdateStringValue, which first wipes any previous copy.
 * Pinning stops the garbage collector from moving the string and leaving stray copies.
 */
using System;
using System.Security;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

public class SecureStringHelper : IDisposable {
    string unsecureString;
    SecureString secureString;
    /// <summary>
    /// Pins UnsecureString; IsAllocated tells Deallocate whether there is a copy to wipe.
    /// </summary>
    GCHandle gch;

    public SecureString SecureString {
        get { return secureString; }
        set { secureString = value; this.UpdateStringValue(); }
    }

    public string UnsecureString {
        get { return unsecureString; }
        protected set { unsecureString = value; }
    }

    public SecureStringHelper() {
    }

    public SecureStringHelper(SecureString ss) {
        this.SecureString = ss;
    }

    private void UpdateStringValue() {
        int length;
        this.Deallocate();

        // On null, UnsecureString keeps referring to the previous, now zeroed, string.
        if (this.SecureString == null)
            return;

        IntPtr stringPtr = IntPtr.Zero;

        // Overwrites the pinned placeholder's characters in place with the unmanaged copy, because
        // strings can't be changed any other way.
        void TryCode(object param0) {
            unsafe {
                char* pString;
                char* pRef;
                int i;
                RuntimeHelpers.PrepareConstrainedRegions();
                try { }
                finally {
                    stringPtr = Marshal.SecureStringToGlobalAllocUnicode(this.SecureString);
                }
                pString = (char*) stringPtr;
                pRef = (char*) gch.AddrOfPinnedObject();
                for (i = 0; i < length; i++) {
                    pRef[i] = pString[i];
                }
            }
        }

        // Zeroes and frees the unmanaged copy even if copying fails.
        void CleanupCode(object param0, bool param1) {
            if (stringPtr != IntPtr.Zero) {
                Marshal.ZeroFreeGlobalAllocUnicode(stringPtr);
            }
        }

        length = this.SecureString.Length;
        // A NUL-filled placeholder of the same length, later overwritten through the pinned
        // pointer.
        this.UnsecureString = new string('\0', length);
        gch = new GCHandle();
        RuntimeHelpers.PrepareConstrainedRegions();
        try { }
        finally {
            // Allocated in the finally of a constrained region so the handle can't be lost between
            // allocation and assignment.
            gch = GCHandle.Alloc(this.UnsecureString, GCHandleType.Pinned);
        }

        RuntimeHelpers.ExecuteCodeWithGuaranteedCleanup(TryCode, CleanupCode, null);
    }

    unsafe void Deallocate() {
        int length;
        char* pRef;

        if (gch.IsAllocated) {
            length = this.UnsecureString.Length;
            pRef = (char*) gch.AddrOfPinnedObject();
            for (int i = 0; i < length; i++) {
                pRef[i] = '\0';
            }

            gch.Free();
        }
    }

    public void Dispose() {
        Dispose(true);
    }

    /// <summary>
    /// Only the disposing path wipes the copy, and the class declares no finalizer.
    /// </summary>
    protected virtual void Dispose(bool disposing) {
        if (disposing) {
            this.Deallocate();
        }
    }
}
