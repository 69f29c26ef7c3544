// The RG4 lens table (Jallero.crt) is shipped encrypted, and no decoder for it ships with this code.
// Decrypt is kept only so that its caller (CallaNia.clsRG4) compiles: it decodes nothing and always
// throws NotSupportedException, so the RG4 design cannot load its table.
using System;
using System.IO;

namespace Theta
{
    /// <summary>Access to encrypted data files. No decoder is included: see the note at the top of this file.</summary>
    public static class clsEncryption
    {
        /// <summary>Would decrypt <paramref name="file"/> into <paramref name="output"/>. The table is
        /// encrypted and no decoder ships, so this always throws.</summary>
        /// <exception cref="NotSupportedException">always</exception>
        public static void Decrypt(string file, Stream output, string password)
        {
            throw new NotSupportedException(String.Format("{0} is an encrypted table and no decoder for it ships with this program, so it cannot be read.", Path.GetFileName(file)));
        }
    }
}
