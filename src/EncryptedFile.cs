using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

[Author("Sam Placeholder", Version = "v1.0", Email = "sam.placeholder@studio.example")]
public abstract class EncryptedFile
{
    /// <summary>
    /// Implemented in child classes to serialise data to the binary writer during Write.
    /// </summary>
    /// <param name="writer">The binary writer to use for serialisation.</param>
    protected abstract void WriteInner(BinaryWriter writer);

    /// <summary>
    /// Implemeneted in child classes to deserialise data from the binary reader during Read.
    /// </summary>
    /// <param name="reader">The binary reader to use for deserialisation</param>
    /// <returns>True if the data was succesfully read in, false otherwise</returns>
    protected abstract bool ReadInner(BinaryReader reader);

    /// <summary>
    /// Implemented in child classes to provide the filename.
    /// </summary>
    protected abstract string Filename();

    /// <summary>
    /// Implemented in child classes to provide a string which will be concatenated with the hardware id
    /// and used to generate the encryption key.
    /// </summary>
    protected abstract string Salt();

    /// <summary>
    /// Filename and Salt are abstract calls made from the base constructor, so their overrides run
    /// before the derived constructor and cannot rely on its fields.
    /// </summary>
    protected EncryptedFile()
    {
        playerFile = Application.persistentDataPath + "/" + Filename();

        // Appending the device identifier ties the key to this device, so a save copied to another
        // device will not decrypt to the same data.
        string keySalt = Salt() + SystemInfo.deviceUniqueIdentifier;

        algorithm = TripleDES.Create();
        algorithm.Key = MakeKey(keySalt);
        algorithm.IV = MakeIV(keySalt);

        serviceProvider = new TripleDESCryptoServiceProvider();
    }

    /// <summary>
    /// Reads the file, utilising the implemented child class methods to serialise and deserialise data.
    /// </summary>
    /// <returns>True if the file was succesfully read, false otherwise.</returns>
    public bool Read()
    {
        // report means failure. It starts true, so a missing file also makes Read log and return
        // false.
        bool report = true;
        try
        {
            if (File.Exists(playerFile))
            {
                using (FileStream fileStream = new FileStream(playerFile, FileMode.Open, FileAccess.Read))
                {
                    using (CryptoStream cs = new CryptoStream(fileStream,
                               serviceProvider.CreateDecryptor(algorithm.Key, algorithm.IV),
                               CryptoStreamMode.Read))
                    {
                        using (BinaryReader reader = new BinaryReader(cs))
                        {
                            report = !ReadInner(reader);
                        }
                    }
                }
            }

            if (report)
            {
                UnityEngine.Debug.LogError("Corrupt save file");
            }
        }
        catch (Exception e)
        {
            // Any exception, including a bad padding error while decrypting, is logged and leaves
            // report true, so Read returns false.
            UnityEngine.Debug.LogError("Profiledata load error " + e.ToString());
        }

        return !report;
    }

    /// <summary>
    /// Writes out to a file, utilising the implemented child class methods to serialise and deserialise data.
    /// </summary>
    public void Write()
    {
        // FileMode.Create truncates the previous save before writing, and exceptions here reach
        // the caller.
        using (FileStream fileStream = new FileStream(playerFile, FileMode.Create, FileAccess.Write))
        {
            using (CryptoStream cs = new CryptoStream(fileStream,
                       serviceProvider.CreateEncryptor(algorithm.Key, algorithm.IV), CryptoStreamMode.Write))
            {
                using (BinaryWriter writer = new BinaryWriter(cs))
                {
                    WriteInner(writer);
                    writer.Flush();
                    // The writer is flushed first so all buffered bytes reach the crypto stream;
                    // FlushFinalBlock then writes the padded last block.
                    cs.FlushFinalBlock();
                }
            }
        }
    }

    private byte[] MakeKey(string input)
    {
        // Pads with '0' or truncates to 24 characters, so a 30-character input keeps its first 24.
        // ASCII gives one byte per character, making a 24-byte key.
        string paddedString = input.PadRight(KeyLength, '0').Substring(0, KeyLength);
        return Encoding.ASCII.GetBytes(paddedString);
    }

    private byte[] MakeIV(string input)
    {
        // Only the first 8 characters are used, so every write of the file uses the same IV.
        string paddedString = input.PadRight(IVLength, '0').Substring(0, IVLength);
        return Encoding.ASCII.GetBytes(paddedString);
    }

    private static readonly int KeyLength = 24;
    private static readonly int IVLength = 8;
    private string playerFile;

    private TripleDES algorithm;
    private TripleDESCryptoServiceProvider serviceProvider;
}
